/*
 * Prism event reporting start-up readiness: the payload carries a Ready flag and an error message
 * text.
 */
namespace Peltezo.Naturdata.Client.Events
{
    using Microsoft.Practices.Prism.Events;

    public class ApplicationReadyEventData
    {
        public bool Ready { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class ApplicationReadyEvent : CompositePresentationEvent<ApplicationReadyEventData>
    {
    }
}
