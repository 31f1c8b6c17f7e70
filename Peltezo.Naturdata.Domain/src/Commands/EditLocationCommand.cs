/*
 * Location edit command; LocationCommandBase enforces a non-empty id and a non-null structure.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class EditLocationCommand : LocationCommandBase
    {
        public EditLocationCommand(Guid locationId, LocationStructure locationStructure) : base(locationId, locationStructure)
        {
        }
    }
}
