/*
 * Code entries with lookups by code list id or by entry id, plus a call that clears the cache.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface ICodeListRepository : IMetadataDbRepository<CodeStructure>
    {
        List<CodeStructure> GetAll();
        List<CodeStructure> GetByCodeListId(int codeListId);
        CodeStructure GetBy(int id);
        void ClearCache();
    }
}
