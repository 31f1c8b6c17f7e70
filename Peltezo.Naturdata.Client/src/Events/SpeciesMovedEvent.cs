/*
 * Prism event whose payload lists the species being moved, each a nested entry of int Identifier
 * and display name, together with an int Where and a FromRegId Guid.
 */
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.Events;
using System.Collections.Generic;
using System;

namespace Peltezo.Naturdata.Client.Events
{
    public class SpeciesMovedEventData
    {
        public class SpeciesBeingMoved
        {
            public int Identifier { get; set; }
            public string DisplayName { get; set; }
        }

        public List<SpeciesBeingMoved> SpeciesBeingMoveds { get; set; }
        public int Where { get; set; }
        public Guid FromRegId { get; set; }
    }

    public class SpeciesMovedEvent : CompositePresentationEvent<SpeciesMovedEventData>
    {
    }
}
