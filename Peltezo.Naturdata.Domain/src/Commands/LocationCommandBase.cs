/*
 * Base for location commands. The location Guid becomes the command ID, so CommandBase rejects an
 * empty one before the null check on the structure runs.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public abstract class LocationCommandBase : CommandBase
    {
        protected LocationCommandBase(Guid locationId, LocationStructure locationStructure) : base(locationId)
        {
            if (locationStructure == null)
                throw new ArgumentNullException("locationStructure");

            this.LocationStructure = locationStructure;
        }

        public LocationStructure LocationStructure { get; private set; }
    }
}
