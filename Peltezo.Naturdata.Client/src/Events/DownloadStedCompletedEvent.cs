/*
 * Prism event whose payload is a single bool value.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class DownloadStedCompletedEvent : CompositePresentationEvent<bool>
    {
    }
}
