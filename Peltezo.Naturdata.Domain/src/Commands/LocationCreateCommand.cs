/*
 * Location create command; LocationCommandBase checks both its id and its structure.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class LocationCreateCommand : LocationCommandBase
    {
        public LocationCreateCommand(Guid locationId, LocationStructure locationStructure) : base(locationId, locationStructure)
        {
        }
    }
}
