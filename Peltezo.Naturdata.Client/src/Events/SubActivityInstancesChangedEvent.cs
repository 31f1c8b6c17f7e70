/*
 * Prism event whose payload is a single int value.
 */
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.Events
{
    public class SubActivityInstancesChangedEvent : CompositePresentationEvent<int>
    {
    }
}
