/*
 * Prism event that publishes one bool to its subscribers.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class SpeciesSearchDoneEvent : CompositePresentationEvent<bool>
    {
    }
}
