/*
 * Stores every code from Codes.json in one table and serves the codes whole or per code list,
 * holding the results in memory. _cache and _all share one lock. FetchDataFromServer clears both
 * after refilling, so no list read before the refill survives it.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>The codes of all code lists; read lists are cached until ClearCache.</summary>
    public class CodeListRepository : BaseDbRepository<CodeStructure>, ICodeListRepository
    {
        private readonly Dictionary<int, List<CodeStructure>> _cache = new Dictionary<int, List<CodeStructure>>();
        private List<CodeStructure> _all;

        public CodeListRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS Code");
            Execute(@"CREATE TABLE IF NOT EXISTS Code
                      (
                         Id                    int PRIMARY KEY,
                         CodeListId            int NOT NULL,
                         Name                  nvarchar(255) NULL,
                         SortOrder             int NOT NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            DownloadFile<CodeDto>("Codes.json", list => InsertBulk("INSERT INTO Code(Id, CodeListId, Name, SortOrder) VALUES(@Id, @CodeListId, @Name, @SortOrder)", list));
            ClearCache();
        }

        public List<CodeStructure> GetAll()
        {
            lock (_cache)
            {
                // Only Id and Name are read; ordering by CodeListId and then SortOrder keeps each
                // list's codes together in their display order.
                return _all ?? (_all = Query<CodeStructure>("SELECT Id, Name FROM Code ORDER BY CodeListId, SortOrder"));
            }
        }

        public List<CodeStructure> GetByCodeListId(int codeListId)
        {
            lock (_cache)
            {
                List<CodeStructure> codes;
                // An id with no codes caches its empty list too, so it is not queried again until
                // ClearCache.
                if (!_cache.TryGetValue(codeListId, out codes))
                {
                    _cache[codeListId] = codes = Query<CodeStructure>("SELECT Id, Name FROM Code WHERE CodeListId = @codeListId ORDER BY SortOrder", new { codeListId });
                }
                // The cached list object itself is returned, so every caller asking for this id
                // shares the same instance.
                return codes;
            }
        }

        public CodeStructure GetBy(int id)
        {
            // Single codes bypass the cache and always query the table.
            return Query<CodeStructure>("SELECT Id, Name FROM Code WHERE Id = @id", new { id }).FirstOrDefault();
        }

        public void ClearCache()
        {
            lock (_cache)
            {
                _cache.Clear();
                _all = null;
            }
        }
    }
}
