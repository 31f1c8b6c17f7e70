/*
 * Prism event passing a DocumentStructure from publisher to subscribers.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Peltezo.Naturdata.Domain;
    using Microsoft.Practices.Prism.Events;

    public class DocumentChangedEvent : CompositePresentationEvent<DocumentStructure>
    {
    }
}
