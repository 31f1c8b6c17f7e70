/*
 * Carries the ignore-location-required flag for one sub-activity of the activity named by
 * activityId.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class ChangeSubActivityIgnoreLocationRequiredCommand:CommandBase
    {
        public ChangeSubActivityIgnoreLocationRequiredCommand(Guid activityId, Guid subActivityId, bool isIgnoreLocationRequired)
            : base(activityId)
        {
            // An empty sub-activity id is rejected here with ArgumentException, so the command
            // cannot be built without a target sub-activity.
            if (subActivityId == Guid.Empty)
            {
                throw new ArgumentException("Entity Id must be a non-empty Guid.");
            }
            SubActivityId = subActivityId;
            IsIgnoreLocationRequired = isIgnoreLocationRequired;
        }

        public Guid SubActivityId { get; private set; }
        public bool IsIgnoreLocationRequired { get; private set; }
    }
}
