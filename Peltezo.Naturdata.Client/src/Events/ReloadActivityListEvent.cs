/*
 * Prism event whose payload is one int value.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class ReloadActivityListEvent : CompositePresentationEvent<int>
    {
    }
}
