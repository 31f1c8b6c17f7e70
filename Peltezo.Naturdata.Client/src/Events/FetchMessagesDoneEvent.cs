/*
 * Prism event whose payload is a single int value.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class FetchMessagesDoneEvent : CompositePresentationEvent<int>
    {
    }
}
