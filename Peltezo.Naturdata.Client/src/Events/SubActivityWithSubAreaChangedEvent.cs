/*
 * Prism event that publishes one int value to subscribers.
 */
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.Events
{
    public class SubActivityWithSubAreaChangedEvent : CompositePresentationEvent<int>
    {
    }
}
