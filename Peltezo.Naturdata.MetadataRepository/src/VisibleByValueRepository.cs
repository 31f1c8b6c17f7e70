/*
 * Keeps visible-by-value rules in a local table rebuilt from VisibleByValues.json. The readers
 * fetch rules by VBVID, or the active rules of one registration definition. Aktiv is used only as
 * a filter and is not part of the returned columns.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>
    /// Visible-by-value rules: a rule (VBVID) shows, or with Visible false hides, the definitions carrying its VBVID
    /// depending on whether the value chosen in its registration definition is among the Kriterie codes.
    /// </summary>
    public class VisibleByValueRepository : BaseDbRepository<VisibleByValueStructure>, IVisibleByValueRepository
    {
        /// <summary>
        /// Aktiv is not selected, so the returned structures do not carry the active flag.
        /// </summary>
        private const string Select = "SELECT VBVID, RegDefinitionId, Visible, Kriterie FROM VisibleByValue";

        public VisibleByValueRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS VisibleByValue");
            Execute(@"CREATE TABLE IF NOT EXISTS VisibleByValue
                      (
                         VBVID                 int PRIMARY KEY,
                         RegDefinitionId       int NOT NULL,
                         Visible               bit NOT NULL,
                         Aktiv                 int NOT NULL,
                         Kriterie              nvarchar(255) NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            // The DTO names differ from the columns: @Id goes into VBVID, @Active into Aktiv and
            // @Criteria into Kriterie.
            DownloadFile<VisibleByValueDto>("VisibleByValues.json", list => InsertBulk(
                "INSERT INTO VisibleByValue(VBVID, RegDefinitionId, Visible, Aktiv, Kriterie) VALUES(@Id, @RegDefinitionId, @Visible, @Active, @Criteria)", list));
        }

        public VisibleByValueStructure GetBy(int id)
        {
            return Query<VisibleByValueStructure>(Select + " WHERE VBVID = @id", new { id }).FirstOrDefault();
        }

        public List<VisibleByValueStructure> GetBy(List<int> ids)
        {
            // The ids are passed as an array for the IN list.
            return Query<VisibleByValueStructure>(Select + " WHERE VBVID IN @ids", new { ids = ids.ToArray() });
        }

        public List<VisibleByValueStructure> GetActiveListByRegDefId(int regDefId)
        {
            // Only rows with Aktiv exactly 1 count as active; any other stored value is left out.
            return Query<VisibleByValueStructure>(Select + " WHERE RegDefinitionId = @regDefId AND Aktiv = 1", new { regDefId });
        }
    }
}
