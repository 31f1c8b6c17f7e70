/*
 * Prism event that publishes a single bool to its subscribers.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class BookmarkChangedEvent : CompositePresentationEvent<bool>
    {
    }
}
