/*
 * Keeps nature types in a local table where one Id may appear once per code list.
 * FetchDataFromServer rebuilds the table from NatureTypes.json. The readers return Id and
 * DisplayName for all types, for a given set of ids, or for one code list.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>Nature types per code list (a type may stand in several lists).</summary>
    public class NatureTypeRepository : BaseDbRepository<NatureTypeStructure>, INatureTypeRepository
    {
        public NatureTypeRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        /// <summary>
        /// The key is (Id, CodeListId), so the same type can be stored once for each list it
        /// belongs to.
        /// </summary>
        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS NatureType");
            Execute(@"CREATE TABLE IF NOT EXISTS NatureType
                      (
                         Id                    int NOT NULL,
                         CodeListId            int NOT NULL,
                         Code                  nvarchar(50) NULL,
                         DisplayName           nvarchar(255) NULL,
                         PRIMARY KEY (Id, CodeListId)
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            DownloadFile<NatureTypeDto>("NatureTypes.json", list => InsertBulk("INSERT INTO NatureType(Id, CodeListId, Code, DisplayName) VALUES(@Id, @CodeListId, @Code, @DisplayName)", list));
        }

        public List<NatureTypeStructure> GetAll()
        {
            // There is no filter on CodeListId, so a type in three lists comes back three times;
            // rows are sorted by Code, although Code is not returned.
            return Query<NatureTypeStructure>("SELECT Id, DisplayName FROM NatureType ORDER BY Code");
        }

        public List<NatureTypeStructure> GetBy(List<int> ids)
        {
            // DISTINCT merges the per-list copies of a type only when their DisplayName is the
            // same in every list; the ids are passed as an array for the IN list.
            return Query<NatureTypeStructure>("SELECT DISTINCT Id, DisplayName FROM NatureType WHERE Id IN @ids", new { ids = ids.ToArray() });
        }

        public List<NatureTypeStructure> GetByCodeListId(int codeListId)
        {
            // Returns one code list's types in Code order.
            return Query<NatureTypeStructure>("SELECT Id, DisplayName FROM NatureType WHERE CodeListId = @codeListId ORDER BY Code", new { codeListId });
        }
    }
}
