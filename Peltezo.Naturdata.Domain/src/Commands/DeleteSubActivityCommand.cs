/*
 * Carries the ids of sub-activities to remove from the activity named by activityId; the handler
 * checks each sub-activity against this sequence, and ids with no match are ignored.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class DeleteSubActivityCommand: CommandBase
    {
        public IEnumerable<Guid> SubActivityIds { get; private set; }

        public DeleteSubActivityCommand(Guid activityId, IEnumerable<Guid> subActivityIds):base(activityId)
        {
            if(subActivityIds == null)
            {
                throw new ArgumentNullException("subActivityIds");
            }
            SubActivityIds = subActivityIds;
        }
    }
}
