/*
 * Prism event that publishes only a Guid, not the document structure itself.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using System;
    using Microsoft.Practices.Prism.Events;

    public class DocumentDeletedEvent : CompositePresentationEvent<Guid>
    {
    }
}
