/*
 * Carries activity ids and the authority id that the handler assigns to those activities whose
 * AuthorityCode is 0; a null id list is rejected here.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class RecalculateCompletionStatusCommand:CommandBase
    {
        public IEnumerable<Guid> ActivityIds { get; private set; }
        public int AuthorityId { get; private set; }

        public RecalculateCompletionStatusCommand(Guid commandId, IEnumerable<Guid> activityIds, int authorityId):base(commandId)
        {
            if (activityIds == null)
            {
                throw new ArgumentNullException("activityIds");
            }
            ActivityIds = activityIds;
            AuthorityId = authorityId;
        }
    }
}
