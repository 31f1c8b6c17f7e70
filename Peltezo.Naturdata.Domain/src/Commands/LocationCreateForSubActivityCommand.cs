/*
 * Carries a location to create for sub-activity SubActivityId of the activity named by activityId;
 * the handler refuses the command when that activity is not stored, and a null structure is
 * rejected here.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class LocationCreateForSubActivityCommand : CommandBase
    {
        public LocationStructure LocationStructure { get; private set; }

        public Guid SubActivityId { get; private set; }

        public LocationCreateForSubActivityCommand(Guid activityId, Guid subActivityId, LocationStructure locationStructure):base(activityId)
        {
            if (locationStructure == null)
            {
                throw new ArgumentNullException("locationStructure");
            }
            LocationStructure = locationStructure;
            SubActivityId = subActivityId;
        }
    }
}
