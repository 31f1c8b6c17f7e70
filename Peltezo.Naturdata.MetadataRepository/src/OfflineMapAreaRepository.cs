/*
 * Stores the map grid areas chosen for offline maps locally, with flags for their download state.
 * Unlike the downloaded tables, the fetch step only makes sure the table exists and keeps its
 * rows. Update adds or overwrites areas, DeleteAreas removes them by key, and the readers return
 * all areas or the areas of one map type.
 */
using System.Collections.Generic;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>
    /// The map grid areas the user chose for offline maps, with their download state; kept locally, nothing to fetch.
    /// </summary>
    public class OfflineMapAreaRepository : BaseDbRepository<OfflineMapArea>, IOfflineMapAreaRepository
    {
        /// <summary>
        /// DropAndCreateTable and CreateIfNotExists share this statement, so the schema has one
        /// definition; the key (Id, Type) allows the same grid Id once for each map type.
        /// </summary>
        private const string CreateSql = @"CREATE TABLE IF NOT EXISTS OfflineMapArea
                      (
                         Id                    int NOT NULL,
                         Type                  int NOT NULL,
                         MinX                  float NOT NULL,
                         MinY                  float NOT NULL,
                         MaxX                  float NOT NULL,
                         MaxY                  float NOT NULL,
                         IsEmpty               bit NOT NULL,
                         IsNew                 bit NOT NULL,
                         Completed             bit NOT NULL,
                         Deleted               bit NOT NULL,
                         PRIMARY KEY (Id, Type)
                      )";

        public OfflineMapAreaRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS OfflineMapArea");
            CreateIfNotExists();
        }

        /// <summary>
        /// Nothing is downloaded or dropped here, so the user's stored areas survive a metadata
        /// refresh.
        /// </summary>
        public override void FetchDataFromServer()
        {
            CreateIfNotExists();
        }

        public void CreateIfNotExists()
        {
            Execute(CreateSql);
        }

        public void Update(List<OfflineMapArea> regions)
        {
            // Conflicts are matched on (Id, Type): an area with a stored key is overwritten,
            // including its flags, and any other area is added.
            InsertBulk("INSERT OR REPLACE INTO OfflineMapArea(Id, Type, MinX, MinY, MaxX, MaxY, IsEmpty, IsNew, Completed, Deleted) VALUES(@Id, @Type, @MinX, @MinY, @MaxX, @MaxY, @IsEmpty, @IsNew, @Completed, @Deleted)", regions);
        }

        public void DeleteAreas(List<OfflineMapArea> areas)
        {
            // The DELETE is passed through InsertBulk with the area list; the statement binds only
            // Id and Type from each area.
            InsertBulk("DELETE FROM OfflineMapArea WHERE Id = @Id AND Type = @Type", areas);
        }

        public List<OfflineMapArea> GetAll()
        {
            // SELECT * relies on the column names matching OfflineMapArea properties.
            return Query<OfflineMapArea>("SELECT * FROM OfflineMapArea");
        }

        public List<OfflineMapArea> GetList(OfflineMapType type)
        {
            // The enum is cast to int to match the stored Type column.
            return Query<OfflineMapArea>("SELECT * FROM OfflineMapArea WHERE Type = @type", new { type = (int)type });
        }
    }
}
