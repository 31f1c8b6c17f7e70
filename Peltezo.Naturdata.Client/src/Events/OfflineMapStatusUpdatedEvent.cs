/*
 * Prism event reporting offline map progress: the payload holds a status type, totals of areas and
 * tiles, a fetched count and an error message.
 */
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.Events {
    public class OfflineMapStatusPayload
    {
        public OfflineMapStatusType Type { get; set; }
        public int TotalAreas { get; set; }
        public int TotalTiles { get; set; }
        public int TotalFetched { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class OfflineMapStatusUpdatedEvent :
        CompositePresentationEvent<OfflineMapStatusPayload>
    {

    }
}
