/*
 * A task bound to a settable ClientMetadata that can update its download version.
 */
namespace Peltezo.Naturdata.Domain.Tasks
{
    public interface IMetatadataTask : ITask
    {
        ClientMetadata ClientMetadata { get; set; }
        void UpdateDownloadVersion();
    }
}
