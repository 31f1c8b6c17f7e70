/*
 * Offline map areas: the store is created if it is absent, areas are updated or deleted as lists,
 * and they are read all at once or filtered by OfflineMapType.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IOfflineMapAreaRepository : IMetadataDbRepository<OfflineMapArea>
    {
        void CreateIfNotExists();
        void Update(List<OfflineMapArea> regions);
        void DeleteAreas(List<OfflineMapArea> areas);
        List<OfflineMapArea> GetAll();
        List<OfflineMapArea> GetList(OfflineMapType type);
    }
}
