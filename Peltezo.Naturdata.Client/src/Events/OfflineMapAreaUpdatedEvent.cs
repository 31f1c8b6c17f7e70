/*
 * Prism event whose payload is a single bool value.
 */
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.Events
{
    public class OfflineMapAreaUpdatedEvent : CompositePresentationEvent<bool>
    {
        
    }
}
