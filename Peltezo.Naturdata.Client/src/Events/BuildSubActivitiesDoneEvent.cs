/*
 * Prism event whose payload is just one bool value.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class BuildSubActivitiesDoneEvent : CompositePresentationEvent<bool>
    {
    }
}
