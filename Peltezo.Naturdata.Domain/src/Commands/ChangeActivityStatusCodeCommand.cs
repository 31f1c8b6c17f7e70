/*
 * Carries a new status code and an optional alternative flag for one activity; the handler passes
 * StatusCode to ChangeStatusCode and copies IsAlternative as given, null included.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class ChangeActivityStatusCodeCommand : CommandBase
    {
        public int StatusCode { get; private set; }
        public bool? IsAlternative { get; private set; }

        public ChangeActivityStatusCodeCommand(Guid activityId, int statusCode, bool? isAlternative)
            : base(activityId)
        {
            StatusCode = statusCode;
            IsAlternative = isAlternative;
        }

    }
}
