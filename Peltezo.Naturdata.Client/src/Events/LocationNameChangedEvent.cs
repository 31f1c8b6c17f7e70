/*
 * Prism event passing a single string to its subscribers.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class LocationNameChangedEvent : CompositePresentationEvent<string>
    {
    }
}
