/*
 * Prism event passing a LocationStructure from publisher to subscribers.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Peltezo.Naturdata.Domain;
    using Microsoft.Practices.Prism.Events;

    public class LocationChangedEvent : CompositePresentationEvent<LocationStructure>
    {
    }
}
