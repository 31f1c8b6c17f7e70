using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>
    /// The authority's places (stations), downloaded page by page; a page replaces the places it holds, so later
    /// downloads of the places changed since GetLastUpdatedAt update them in place.
    /// </summary>
    public class LocationRepository : BaseDbRepository<StedStructure>, ILocationRepository
    {
        private const string InsertSql = "INSERT OR REPLACE INTO Location(Id, ObjectId, Name, ShapeWkt, SRId, GeomType, ActivityId, ProgramId, UpdatedAt) VALUES(@Id, @ObjectId, @Name, @ShapeWkt, @SRId, @GeomType, @ActivityId, @ProgramId, @UpdatedAt)";

        public LocationRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS Location");
            Execute(@"CREATE TABLE IF NOT EXISTS Location
                      (
                         Id                    int PRIMARY KEY,
                         ObjectId              uniqueidentifier NULL,
                         Name                  nvarchar(255) NULL,
                         ShapeWkt              text NULL,
                         SRId                  int NOT NULL,
                         GeomType              int NOT NULL,
                         ActivityId            int NULL,
                         ProgramId             int NULL,
                         UpdatedAt             datetime NULL
                      )");
        }

        public override void FetchDataFromServer()
        {
            DropAndCreateTable();
            DownloadFile<LocationDto>("Locations.json", InsertBulk);
        }

        public void InsertBulk(List<StedStructure> locations)
        {
            InsertBulk(InsertSql, locations, p => new { p.Id, p.ObjectId, p.Name, p.ShapeWkt, SRId = 0, GeomType = 0, p.ActivityId, ProgramId = (int?)null, UpdatedAt = (DateTime?)null });
        }

        public void InsertBulk(List<LocationDto> locations)
        {
            InsertBulk(InsertSql, locations);
        }

        /// <summary>
        /// Places whose name contains the keyword (SQL LIKE, so "%" and "_" match anything), optionally only the
        /// program's stations and the given geometry types, at most maxItems ordered by name.
        /// </summary>
        public List<StedStructure> Search(int maxItems, string keyword, int? programId, List<int> geomTypes)
        {
            var sql = "SELECT Id, ObjectId, Name, ShapeWkt, ActivityId FROM Location WHERE Name LIKE '%' || @keyword || '%'";
            if (programId.HasValue)
            {
                sql += " AND ProgramId = @programId";
            }
            if (geomTypes != null && geomTypes.Count > 0)
            {
                sql += " AND GeomType IN @geomTypes";
            }
            return Query<StedStructure>(sql + " ORDER BY Name LIMIT @maxItems",
                new { keyword, programId, geomTypes = geomTypes == null ? new int[0] : geomTypes.ToArray(), maxItems });
        }

        /// <summary>The newest change among the stored places; null when none (or no table yet) so all are fetched.</summary>
        public DateTime? GetLastUpdatedAt()
        {
            if (Query<int>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'Location'").Single() == 0)
            {
                return null;
            }
            return Query<DateTime?>("SELECT MAX(UpdatedAt) FROM Location").Single();
        }
    }
}
