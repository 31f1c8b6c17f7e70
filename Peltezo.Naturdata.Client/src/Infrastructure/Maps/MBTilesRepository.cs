/*
 * Reads and writes map tiles in an SQLite file made of metadata, tiles and area_tiles tables. The
 * constructor creates any missing tables, and every method opens its own short-lived connection.
 * Tiles are keyed by a string id and are unique per zoom, column and row. area_tiles links area
 * ids to tile ids, so DeleteTiles can drop tiles no area lists any more. Bulk writes go through
 * ExecuteBulk, one transaction per BulkSize rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using System.Data.SQLite;

namespace Peltezo.Naturdata.Client.Infrastructure.Maps
{
    public class MBTilesRepository
    {
        /// <summary>
        /// Rows per transaction in ExecuteBulk. 4500 rows are written as 2000, 2000 and 500.
        /// </summary>
        protected const int BulkSize = 2000;

        private readonly string _filePath;

        public MBTilesRepository(string filePath)
        {            
            // The path must be set before the table creation below, which opens connections with
            // it.
            _filePath = filePath;

            CreateMetadataTable();
            CreateTileTable();
            CreateAreaTileTable();
        }

        private SQLiteConnection CreateConnection()
        {
            // The path is wrapped in quotes so paths containing spaces or semicolons stay one
            // value.
            return new SQLiteConnection("Data Source=\"" + _filePath + "\";Version=3;UTF8Encoding=True;");
        }

        /// <summary>
        /// Create the metadata table
        /// </summary>
        private void CreateMetadataTable()
        {
            using (var conn = CreateConnection())
            {
                conn.Open();
                // Plain name/value rows with no key. UpdateMetadata avoids duplicate names by
                // clearing the table before it inserts.
                conn.Execute(@"CREATE TABLE IF NOT EXISTS metadata
                    (
                         name           nvarchar(255) NULL,
                         value          nvarchar(2500) NULL
                    )");
            }
        }

        /// <summary>
        /// Create the tile table
        /// </summary>
        private void CreateTileTable()
        {
            using (var conn = CreateConnection())
            {
                conn.Open();
                // id is the primary key. The unique index below also allows only one row per zoom,
                // column and row.
                conn.Execute(@"CREATE TABLE IF NOT EXISTS tiles
                    (
                         id                 nvarchar(50) PRIMARY KEY,
                         zoom_level         int NOT NULL,
                         tile_column        int NOT NULL,
                         tile_row           int NOT NULL,
                         tile_data          blob NULL
                    )");
                
                conn.Execute(@"CREATE INDEX IF NOT EXISTS idx_tiles_zoom_level ON tiles (zoom_level);");
                // Because of this index, InsertTiles fails on a position already stored, while
                // UpdateTiles' INSERT OR REPLACE removes the conflicting row first.
                conn.Execute(@"CREATE UNIQUE INDEX IF NOT EXISTS idx_tiles_data_info ON tiles (zoom_level, tile_column, tile_row);");
            }
        }

        /// <summary>
        /// Create the area_tile table for storing the tile ids of each area
        /// </summary>
        private void CreateAreaTileTable()
        {
            using (var conn = CreateConnection())
            {
                conn.Open();
                conn.Execute(@"CREATE TABLE IF NOT EXISTS area_tiles
                    (
                         area_id           int NOT NULL,
                         tile_id           nvarchar(50) NULL,
                         PRIMARY KEY       (area_id, tile_id),
                         FOREIGN KEY       (tile_id) REFERENCES tiles(id)
                    )");
            }
        }

        /// <summary>
        /// Clear the tile table
        /// </summary>
        public void ClearTileTable()
        {
            // Dropping and recreating removes every tile and rebuilds the indexes. area_tiles is
            // left as it is.
            using (var conn = CreateConnection())
            {
                conn.Open();
                conn.Execute(@"DROP TABLE IF EXISTS tiles");
            }
            CreateTileTable();
        }

        #region Metada Repository Members

        /// <summary>
        /// Update value in the metadata table for a given name
        /// </summary>
        public void UpdateMetadata(string name, int minZoom, int maxZoom, string center, string bounds, string format, string schema)
        {
            // Replaces the whole table with ten rows: the given values plus fixed type,
            // description and version. No transaction is used, so each insert commits separately.
            string insert = "INSERT INTO metadata(name, value) VALUES(@name, @value)";

            using (var conn = CreateConnection())
            {
                conn.Open();
                conn.Execute("DELETE FROM metadata");
                conn.Execute(insert, new { name = "name", value = name });
                conn.Execute(insert, new { name = "minzoom", value = minZoom.ToString() });
                conn.Execute(insert, new { name = "maxzoom", value = maxZoom.ToString() });
                conn.Execute(insert, new { name = "center", value = center });
                conn.Execute(insert, new { name = "bounds", value = bounds });
                conn.Execute(insert, new { name = "format", value = format });
                conn.Execute(insert, new { name = "schema", value = schema });
                conn.Execute(insert, new { name = "type", value = "baselayer" });
                conn.Execute(insert, new { name = "description", value = "" });
                conn.Execute(insert, new { name = "version", value = "1" });
            }
        }

        /// <summary>
        /// Get tile schema. Mostly it is XYZ or TMS.
        /// </summary>
        public string GetSchema()
        {
            // Null when no schema row exists.
            string sql = "SELECT value FROM metadata WHERE name = 'schema'";

            using (var conn = CreateConnection())
            {
                conn.Open();
                return conn.QueryFirstOrDefault<string>(sql);
            }
        }

        #endregion

        #region Tile Repository Members

        /// <summary>
        /// Get the lastest insert object from the tiles table
        /// </summary>
        public TileDataIndex GetLastTileIndex()
        {
            // "Last" means the highest zoom, then column, then row, not the order of insertion.
            // Data is not selected, so it stays null, and the result is null on an empty table.
            string sql = @"SELECT id AS Id, zoom_level AS Level, tile_column AS Column, tile_row AS Row FROM tiles ORDER BY zoom_level DESC, tile_column DESC, tile_row DESC LIMIT 1";

            using (var conn = CreateConnection())
            {
                conn.Open();
                return conn.QueryFirstOrDefault<TileDataIndex>(sql);
            }
        }

        /// <summary>
        /// Insert bulk of tiles
        /// </summary>
        public void InsertTiles(List<TileDataIndex> tiles)
        {
            if (tiles == null || tiles.Count == 0)
            {
                return;
            }

            // A plain INSERT makes a duplicate id or position throw. That rolls back only the
            // current batch of BulkSize rows.
            string sql = "INSERT INTO tiles(id, zoom_level, tile_column, tile_row, tile_data) VALUES(@Id, @Level, @Column, @Row, @Data)";

            ExecuteBulk(sql, tiles);
        }

        /// <summary>
        /// Get the image of one tile, or null when it is not stored
        /// </summary>
        public byte[] GetTileData(int level, int column, int row)
        {
            using (var conn = CreateConnection())
            {
                conn.Open();
                // Null when no tile is stored at that position.
                return conn.QueryFirstOrDefault<byte[]>("SELECT tile_data FROM tiles WHERE zoom_level = @level AND tile_column = @column AND tile_row = @row", new { level, column, row });
            }
        }

        /// <summary>
        /// Get the ids of the stored tiles
        /// </summary>
        public HashSet<string> GetTileIds()
        {
            using (var conn = CreateConnection())
            {
                conn.Open();
                // Loads all ids into memory, for fast membership checks.
                return new HashSet<string>(conn.Query<string>("SELECT id FROM tiles"));
            }
        }

        public void UpdateTiles(List<TileDataIndex> tiles)
        {
            if (tiles == null || tiles.Count == 0)
            {
                return;
            }

            // Upserts on id, and on position through the unique index.
            string sql = @"INSERT OR REPLACE INTO tiles(id, zoom_level, tile_column, tile_row, tile_data) VALUES(@Id, @Level, @Column, @Row, @Data)";

            ExecuteBulk(sql, tiles);
        }

        /// <summary>
        /// Dapper runs the statement once for each element of a list, binding that element's
        /// properties to the parameters.
        /// </summary>
        protected void ExecuteBulk<T>(string sql, List<T> dataList)
        {
            if (dataList.Count == 0)
            {
                return;
            }

           using (var conn = CreateConnection())
            {
                conn.Open();

                int bulkCount = 0;
                while (true)
                {
                    // Batch n takes the rows from n*BulkSize onward. An empty batch ends the loop.
                    var batch = dataList.Skip(bulkCount * BulkSize).Take(BulkSize).ToList();
                    bulkCount++;
                    if (batch.Count == 0)
                    {
                        break;
                    }

                    using (var tx = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Execute(sql, batch, tx);
                            tx.Commit();
                        }
                        catch
                        {
                            // Only the failing batch is undone. Batches committed before it stay
                            // in the file.
                            tx.Rollback();
                            throw;
                        }
                    }
                }
            }
        }

        #endregion


        #region Area Tiles Repository Members

        /// <summary>
        /// Insert bulk the area_tiles
        /// </summary>
        public void UpdateAreaTiles(List<AreaTile> areaTiles)
        {
            if (areaTiles == null || areaTiles.Count == 0)
            {
                return;
            }

            // The primary key on area_id and tile_id makes a repeated pair replace the existing
            // row instead of failing.
            string sql = @"INSERT OR REPLACE INTO area_tiles(area_id, tile_id) VALUES(@AreaId, @TileId)";

            ExecuteBulk(sql, areaTiles);
        }

        /// <summary>
        /// Delete area tiles by area Id, then delete the tiles no area lists any more
        /// </summary>
        public void DeleteTiles(int areaId)
        {
            // The two deletes run on separate connections, not in one transaction.
            var sql = "DELETE FROM area_tiles WHERE area_id = @areaId";

            using (var conn = CreateConnection())
            {
                conn.Open();
                conn.Execute(sql, new { areaId });
            }

            // Removes every tile no area lists, including tiles that were inserted without any
            // area link. A tile listed by areas 1 and 2 survives DeleteTiles(1) and is removed by
            // DeleteTiles(2).
            sql = "DELETE FROM tiles " + 
                    "WHERE id NOT IN (SELECT tile_id FROM area_tiles WHERE tile_id IS NOT NULL)";
            using (var conn = CreateConnection())
            {
                conn.Open();
                conn.Execute(sql);
            }
        }

        #endregion
    }
}
