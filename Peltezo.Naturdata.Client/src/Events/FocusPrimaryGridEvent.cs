/*
 * Prism event carrying a FocusPrimaryGridEventData payload through the event aggregator.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class FocusPrimaryGridEventData{}
    public class FocusPrimaryGridEvent : CompositePresentationEvent<FocusPrimaryGridEventData>
    {
    }
}
