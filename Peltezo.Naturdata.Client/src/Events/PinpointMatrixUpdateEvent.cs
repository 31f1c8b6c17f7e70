/*
 * Prism event whose payload pairs an int Identifier with a list of Reg16PointSpecies from the view
 * models namespace; both are plain settable properties.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using System.Collections.Generic;
    using Peltezo.Naturdata.Client.ViewModels;

    using Microsoft.Practices.Prism.Events;

    public class PinpointMatrixUpdateEventData
    {
        public int Identifier { get; set; }
        
        public List<Reg16PointSpecies> Pinpoints { get; set; }
    }

    public class PinpointMatrixUpdateEvent : CompositePresentationEvent<PinpointMatrixUpdateEventData>
    {
    }
}
