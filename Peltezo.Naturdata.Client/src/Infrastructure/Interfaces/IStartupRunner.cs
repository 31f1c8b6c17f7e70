/*
 * Startup steps: download missing data, re-download metadata, and dispatch whether the application
 * is ready.
 */
namespace Peltezo.Naturdata.Client.Infrastructure.Interfaces
{
    public interface IStartupRunner
    {
        void CheckDataIsMissingAndStartDownloadingDataIfNot();
        void DownloadMetadataAndOverrideExistingOnes();
        void DispatchApplicationReadyEvent(bool ready);
    }
}
