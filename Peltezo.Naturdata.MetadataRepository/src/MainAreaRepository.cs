/*
 * Keeps a local MainArea table of named shapes, each tied to an authority and a usage type.
 * FetchDataFromServer rebuilds the table and fills it from the downloaded MainAreas.json.
 * InsertBulk and InsertOrReplace take lists from callers and share one column list with that
 * download. The query methods filter by id, authority or usage type and sort by name.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>Main areas (user drawn areas of an authority, by usage type).</summary>
    public class MainAreaRepository : BaseDbRepository<MainAreaStructure>, IMainAreaRepository
    {
        /// <summary>
        /// GetBy and Query share this column list, so both fill the same MainAreaStructure fields.
        /// </summary>
        private const string Select = "SELECT Id, Name, AuthorityId, UsageType, ShapeWkt FROM MainArea";

        /// <summary>
        /// Starts with a space and has no verb, so callers put "INSERT" or "INSERT OR REPLACE" in
        /// front, giving for example "INSERT OR REPLACE INTO MainArea(...)"; the @ names must match
        /// properties of the objects passed in.
        /// </summary>
        private const string InsertSql = " INTO MainArea(Id, Name, AuthorityId, UsageType, ShapeWkt) VALUES(@Id, @Name, @AuthorityId, @UsageType, @ShapeWkt)";

        public MainAreaRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        /// <summary>
        /// The drop runs first, so the create always builds the current schema and any stored main
        /// areas are lost.
        /// </summary>
        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS MainArea");
            Execute(@"CREATE TABLE IF NOT EXISTS MainArea
                      (
                         Id                    int PRIMARY KEY,
                         Name                  nvarchar(255) NULL,
                         AuthorityId           int NOT NULL,
                         UsageType             int NOT NULL,
                         ShapeWkt              text NULL
                      )");
        }

        /// <summary>
        /// The table is dropped and created before the download, so each fetch replaces every local
        /// main area with the file's contents, and a plain INSERT is enough on the emptied table.
        /// </summary>
        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            DownloadFile<MainAreaDto>("MainAreas.json", list => InsertBulk("INSERT" + InsertSql, list));
        }

        public void InsertBulk(List<MainAreaStructure> mainAreas)
        {
            InsertBulk("INSERT" + InsertSql, mainAreas);
        }

        /// <summary>
        /// A row whose Id is already stored is overwritten, and new Ids are added.
        /// </summary>
        public void InsertOrReplace(List<MainAreaStructure> mainAreas)
        {
            InsertBulk("INSERT OR REPLACE" + InsertSql, mainAreas);
        }

        public void DeleteById(int id)
        {
            Execute("DELETE FROM MainArea WHERE Id = @id", new { id });
        }

        public MainAreaStructure GetBy(int id)
        {
            // FirstOrDefault returns the type's default when no row has the id.
            return Query<MainAreaStructure>(Select + " WHERE Id = @id", new { id }).FirstOrDefault();
        }

        public List<MainAreaStructure> Query(int authorityId)
        {
            return Query<MainAreaStructure>(Select + " WHERE AuthorityId = @authorityId ORDER BY Name", new { authorityId });
        }

        public List<IdText> GetIdTextsByAuthorityId(int authorityId)
        {
            // Name is aliased to Text so each row maps onto IdText.
            return Query<IdText>("SELECT Id, Name AS Text FROM MainArea WHERE AuthorityId = @authorityId ORDER BY Name", new { authorityId });
        }

        public List<IdText> GetUserCollectionIdTexts(MainAreaUsageType usageType, int authorityId)
        {
            // The enum is cast to int because UsageType is stored as an int column.
            return Query<IdText>("SELECT Id, Name AS Text FROM MainArea WHERE UsageType = @usageType AND AuthorityId = @authorityId ORDER BY Name",
                new { usageType = (int)usageType, authorityId });
        }
    }
}
