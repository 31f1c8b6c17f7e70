/*
 * Regions in a table that can be dropped and recreated, read by id, as one or many by RegionType
 * and authority, or as id-text pairs per type.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IRegionRepository : IMetadataDbRepository<RegionStructure>
    {
        void DropAndCreateTable();
        RegionStructure GetBy(int id);
        RegionStructure GetSingle(RegionType type, int authorityId);
        List<RegionStructure> Query(RegionType type, int authorityId);
        List<IdText> GetIdTextsByType(RegionType type);
    }
}
