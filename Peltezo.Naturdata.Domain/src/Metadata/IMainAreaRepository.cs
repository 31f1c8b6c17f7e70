/*
 * Main areas in a table that can be dropped and recreated, loaded in bulk or by insert-or-replace,
 * deleted or read by id, and listed per authority.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IMainAreaRepository : IMetadataDbRepository<MainAreaStructure>
    {
        void DropAndCreateTable();
        void InsertBulk(List<MainAreaStructure> mainAreas);
        void InsertOrReplace(List<MainAreaStructure> mainAreas);
        void DeleteById(int id);
        MainAreaStructure GetBy(int id);
        List<MainAreaStructure> Query(int authorityId);
        List<IdText> GetIdTextsByAuthorityId(int authorityId);
        /// <summary>
        /// Filters by usage type as well as by authority, unlike GetIdTextsByAuthorityId.
        /// </summary>
        List<IdText> GetUserCollectionIdTexts(MainAreaUsageType usageType, int authorityId);
    }
}
