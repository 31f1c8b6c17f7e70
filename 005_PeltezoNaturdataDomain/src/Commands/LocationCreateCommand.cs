using System;
using Peltezo.Naturdata.Domain.Structures;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class LocationCreateCommand : LocationCommandBase
    {
        public LocationCreateCommand(Guid locationId, LocationStructure locationStructure) : base(locationId, locationStructure)
        {
        }
    }
}
