/*
 * Fetches T data from the server and saves any sequence of T.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IMetadataFileRepository<T>
    {
        void FetchDataFromServer();
        void Save(IEnumerable<T> list);
    }
}
