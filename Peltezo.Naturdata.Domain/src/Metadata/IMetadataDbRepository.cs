/*
 * Base for metadata repositories; the one shared operation fetches data from the server.
 */
namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IMetadataDbRepository<T>
    {
        void FetchDataFromServer();
    }
}
