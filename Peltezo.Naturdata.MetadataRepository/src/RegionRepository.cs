/*
 * Keeps regions in a local table by type and authority, rebuilt from Regions.json on each fetch.
 * GetBy reads one region by Id, Query and GetSingle filter by type and authority, and
 * GetIdTextsByType lists the regions of one type by name.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>Regions by type (parishes, municipality borders, authority areas) and the authority they belong to.</summary>
    public class RegionRepository : BaseDbRepository<RegionStructure>, IRegionRepository
    {
        /// <summary>
        /// Type and AuthorityId are filtered on but not selected, so the structures these queries
        /// return do not carry them.
        /// </summary>
        private const string Select = "SELECT Id, Name, ShapeWkt FROM Region";

        public RegionRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS Region");
            Execute(@"CREATE TABLE IF NOT EXISTS Region
                      (
                         Id                    int PRIMARY KEY,
                         Name                  nvarchar(255) NULL,
                         Type                  int NOT NULL,
                         AuthorityId           int NOT NULL,
                         ShapeWkt              text NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            DownloadFile<RegionDto>("Regions.json", list => InsertBulk("INSERT INTO Region(Id, Name, Type, AuthorityId, ShapeWkt) VALUES(@Id, @Name, @Type, @AuthorityId, @ShapeWkt)", list));
        }

        public RegionStructure GetBy(int id)
        {
            return Query<RegionStructure>(Select + " WHERE Id = @id", new { id }).FirstOrDefault();
        }

        public RegionStructure GetSingle(RegionType type, int authorityId)
        {
            // Query has no ORDER BY, so when several regions share the type and authority, the
            // database order decides which one is returned; null comes back when none match.
            return Query(type, authorityId).FirstOrDefault();
        }

        public List<RegionStructure> Query(RegionType type, int authorityId)
        {
            // The enum is cast to int to match the stored Type column.
            return Query<RegionStructure>(Select + " WHERE Type = @type AND AuthorityId = @authorityId", new { type = (int)type, authorityId });
        }

        public List<IdText> GetIdTextsByType(RegionType type)
        {
            // Name is aliased to Text to fill IdText; all authorities are included.
            return Query<IdText>("SELECT Id, Name AS Text FROM Region WHERE Type = @type ORDER BY Name", new { type = (int)type });
        }
    }
}
