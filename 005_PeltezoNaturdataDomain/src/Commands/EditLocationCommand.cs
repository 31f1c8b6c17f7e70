using System;
using Peltezo.Naturdata.Domain.Structures;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class EditLocationCommand : LocationCommandBase
    {
        public EditLocationCommand(Guid locationId, LocationStructure locationStructure) : base(locationId, locationStructure)
        {
        }
    }
}
