/*
 * Prism event whose payload holds two int lists, SelectedPoints and UnselectedPoints, so a single
 * publish reports both sets at once.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.Events
{
    public class Reg16PointsChoosenEventData
    {
        public List<int> SelectedPoints { get; set; }
        public List<int> UnselectedPoints { get; set; }
    }
    public class Reg16PointsChoosenEvent : CompositePresentationEvent<Reg16PointsChoosenEventData>
    {
    }
}
