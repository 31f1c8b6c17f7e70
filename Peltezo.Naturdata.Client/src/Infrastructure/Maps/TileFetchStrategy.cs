/*
 * Chooses which map tiles to download so map areas can be cached for offline use. Both GetTiles
 * overloads walk every schema resolution from the coarsest down to the requested level, list the
 * tiles the schema reports for the extent, and drop tiles with a negative row or column. The
 * geometry overload also keeps only tiles that touch at least one area geometry, and it yields
 * them lazily. ExtentToTileRange and TileRangeToExtent convert between map units and column/row
 * ranges using the level's origin and a square tile size. The static GetTileInfos combines them to
 * list tiles clipped to the schema's tile matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BruTile;
using NetTopologySuite.Geometries;

namespace Peltezo.Naturdata.Client.Infrastructure.Maps
{
    /// <summary>
    /// This class is used to calculate which tiles to fetch for caching. 
    /// </summary>
    internal class TileFetchStrategy
    {
        /// <summary>
        /// Nudges the floor and ceiling in ExtentToTileRange so that an extent edge lying on a tile
        /// boundary, give or take floating-point error, does not pull in an extra column or row on
        /// either side.
        /// </summary>
        private const double Tolerance = 1E-09;

        /// <summary>
        /// Helper method to fetch exactly enough tiles from the tile provider to satisfy the requiredExtent
        /// </summary>
        /// <param name="schema">Tile schema</param>
        /// <param name="extent">Required extent</param>
        /// <param name="level">zoom level</param>
        /// <returns></returns>
        public static List<TileInfo> GetTiles(ITileSchema schema, Extent extent, string level)
        {
            // The level must be a key of schema.Resolutions, otherwise the indexer throws. Its
            // UnitsPerPixel is the cutoff: a level at 10 units per pixel brings in levels at 10,
            // 20, 40 and so on, but not one at 5.
            var unitsPerPixel = schema.Resolutions[level].UnitsPerPixel;
            // Tiles are appended level by level, so the list is grouped with the coarsest level
            // first, and each level adds its own tiles for the same extent.
            var tiles = new List<TileInfo>();

            // Get only resolutions that are equal or greater (zoomed out) compared to the request.
            // Remember that a higher value for UnitsPerPixel means more zoomed out.            
            foreach (var kvp in from k in schema.Resolutions
                                where unitsPerPixel <= k.Value.UnitsPerPixel
                                orderby k.Value.UnitsPerPixel descending  // most zoomed out resolution first.                              
                                select k)
            {
                // Get data only for visible tiles.
                foreach (TileInfo info in schema.GetTileInfos(extent, kvp.Key))
                {
                    // The Row/Col indices can be negative valued. It is not that they are outside the
                    // data matrix, but outside the mosaic of tiles that fits in an axis-aligned 
                    // rectangle containing the valid data. So, in some situations, (0;0) at the top 
                    // level in the pyramid is perfectly valid data, even though it has a negative valued 
                    // tile index (it will thus be skipped by this test).
                    if (info.Index.Row >= 0 && info.Index.Col >= 0)
                        tiles.Add(info);
                }
            }

            // An empty list comes back when no tile at any included level has non-negative
            // indices.
            return tiles;
        }

        /// <summary>
        /// Helper method to fetch exactly enough tiles from the tile provider to satisfy the requested extent.
        /// </summary>
        /// <remarks>
        /// This works similar to the GetTiles method, but where only tiles that actually precises an area
        /// (inside the geometry) are fetched
        /// </remarks>
        /// <param name="schema">Tile schema</param>
        /// <param name="areasExtent">Requested extent</param>
        /// <param name="areasGeo">Geometries of the actual non-empty areas</param>
        /// <param name="level">zoom level</param>
        /// <returns></returns>
        public static IEnumerable<TileInfo> GetTiles(ITileSchema schema, Extent areasExtent, GeometryCollection areasGeo, string level)
        {
            // Get only resolutions that are equal or greater than the request.
            // Remember that a higher value for UnitsPerPixel means more zoomed out resolution.
            foreach (var kvp in from k in schema.Resolutions
                                where schema.Resolutions[level].UnitsPerPixel <= k.Value.UnitsPerPixel
                                orderby k.Value.UnitsPerPixel descending  // most zoomed out resolution first.                              
                                select k)
            {
                // Unlike the other overload, this runs lazily: nothing is computed until the
                // caller enumerates, and the level lookup in the query above is evaluated again
                // for each resolution tested. Tiles come out in the same coarsest-first order. The
                // extent only narrows the candidates, and the geometry test below decides which
                // tiles are kept.
                foreach (TileInfo tileInfo in schema.GetTileInfos(areasExtent, kvp.Key))
                {
                    // The Row/Col indices can be negative valued. It is not that they are outside the
                    // data matrix, but outside the mosaic of tiles that fits in an axis-aligned 
                    // rectangle containing the valid data. So, in some situations, (0;0) at the top 
                    // level in the pyramid is perfectly valid data, even though it has a negative valued 
                    // tile index (it will thus be skipped by this test).
                    if (tileInfo.Index.Row < 0 || tileInfo.Index.Col < 0)
                        continue;

                    // convert Extent to geometry to allow geometric operations        
                    Geometry tileGeo = MapFactory.ConvertExtentToGeometry(tileInfo.Extent);

                    // Fetch only areas that intersects with the requested area AND the actual area geometry
                    if ((areasGeo.Geometries.Any(g => g.Intersects(tileGeo))) && (areasGeo.Geometries.Any(g => tileGeo.Intersects(g))))
                    {
                        // A tile is kept when at least one geometry in areasGeo intersects it, so
                        // a tile inside areasExtent that lies in a gap between separate areas is
                        // skipped, and an empty collection yields nothing.
                        yield return tileInfo;
                    }                    
                }
            }
        }

        /// <summary>
        /// Sorts tiles, based on their distance from specified location.
        /// </summary>
        /// <param name="tiles">Tile collection</param>
        /// <param name="centerX"></param>
        /// <param name="centerY"></param>
        /// <returns></returns>
        private static IEnumerable<TileInfo> SortByPriority(IEnumerable<TileInfo> tiles,
                                                            double centerX,
                                                            double centerY)
        {
            // sort tiles in the order they'll appear on the map, center of the tileset comes
            // first. This is primary data being loaded, so it's very nice to increase performance
            // by loading the requested data first. Can also be sorted on used resolution for the
            // tiles.
            return tiles.OrderBy(t => Distance(centerX, centerY, t.Extent.CenterX, t.Extent.CenterY));
        }

        /// <summary>
        /// Straight-line distance in map units: the points (0,0) and (3,4) are 5 apart.
        /// </summary>
        private static double Distance(double x1, double y1, double x2, double y2)
        {
            return Math.Sqrt(Math.Pow(x1 - x2, 2) + Math.Pow(y1 - y2, 2));
        }

        /// <summary>
        /// Find the range of tiles that exactly cover the requested extent
        /// </summary>
        /// <param name="extent"></param>
        /// <param name="level"></param>
        /// <param name="schema"></param>
        /// <returns></returns>
        public static TileRange ExtentToTileRange(Extent extent, string level, ITileSchema schema)
        {
            var resolution = schema.Resolutions[level];
            // Ground width of one tile is UnitsPerPixel times the tile width in pixels, for
            // example 10 × 256 = 2560 units. The same size is also used along Y, so tiles are
            // treated as square.
            var tileWidth = resolution.UnitsPerPixel * schema.GetTileWidth(level);
            // Columns and rows are counted from the level origin and rise with X and Y. With
            // origin 0 and tile size 2560, minX 3000 gives 3000/2560 ≈ 1.17, which floors to
            // column 1. The added tolerance lifts a value like 0.9999999999 to the tile that
            // starts there.
            var firstColID = (int)Math.Floor((extent.MinX - schema.GetOriginX(level)) / (tileWidth) + Tolerance);
            var firstRowID = (int)Math.Floor((extent.MinY - schema.GetOriginY(level)) / (tileWidth) + Tolerance);
            // The last index is exclusive. maxX 8000 gives 3.125, which ceils to 4, so the range
            // covers columns 1 to 3 and ColCount is 3. Subtracting the tolerance keeps
            // 4.0000000001 at 4 instead of 5.
            var lastColID = (int)Math.Ceiling((extent.MaxX - schema.GetOriginX(level)) / tileWidth - Tolerance);
            var lastRowID = (int)Math.Ceiling((extent.MaxY - schema.GetOriginY(level)) / tileWidth - Tolerance);
            // An extent whose max is below its min gives a negative count, and GetTileInfos then
            // iterates over nothing for it.
            return new TileRange(firstColID, firstRowID, lastColID - firstColID, lastRowID - firstRowID);
        }

        /// <summary>
        /// Reverses ExtentToTileRange. Columns from 1 with count 3 at tile size 2560 map back to X
        /// from 2560 to 10240. Because the result snaps to tile edges, it can be larger than the
        /// extent that produced the range.
        /// </summary>
        public static Extent TileRangeToExtent(TileRange range, string level, ITileSchema schema)
        {
            var resolution = schema.Resolutions[level];
            var tileWidth = resolution.UnitsPerPixel * schema.GetTileWidth(level);
            double minX = range.FirstCol * tileWidth + schema.GetOriginX(level);
            double minY = range.FirstRow * tileWidth + schema.GetOriginY(level);
            double maxX = (range.FirstCol + range.ColCount) * tileWidth + schema.GetOriginX(level);
            double maxY = (range.FirstRow + range.RowCount) * tileWidth + schema.GetOriginY(level);
            return new Extent(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// This function finds the tiles withing a TileRange. The tile rows and columns are limited
        /// to the matrix of the TileSchema.
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="extent"></param>
        /// <param name="level"></param>
        /// <returns>The tiles covering the extent</returns>
        public static IEnumerable<TileInfo> GetTileInfos(ITileSchema schema, Extent extent, string level)
        {
            var range = ExtentToTileRange(extent, level, schema);

            // The range is clipped to the level's tile matrix: the start is the later of the two
            // first indices, and the end is the earlier of the two exclusive ends. For range
            // columns 1 to 3 and a matrix with first column 0 and width 3, only columns 1 and 2
            // remain. A range wholly outside the matrix gives an end at or before the start, so no
            // tiles come out.
            var firstCol = Math.Max(range.FirstCol, schema.GetMatrixFirstCol(level));
            var colEnd = Math.Min(range.FirstCol + range.ColCount, schema.GetMatrixFirstCol(level) + schema.GetMatrixWidth(level));
            var firstRow = Math.Max(range.FirstRow, schema.GetMatrixFirstRow(level));
            var rowEnd = Math.Min(range.FirstRow + range.RowCount, schema.GetMatrixFirstRow(level) + schema.GetMatrixHeight(level));
            // Tiles are produced column by column, with every row of a column before the next
            // column, and only as the caller enumerates.
            for (int col = firstCol; col < colEnd; col++)
            {
                for (int row = firstRow; row < rowEnd; row++)
                {
                    var tileInfo = new TileInfo
                    {
                        Extent = TileFetchStrategy.TileRangeToExtent(new TileRange(col, row), level, schema),
                        Index = new TileIndex(col, row, level)
                    };
                    yield return tileInfo;
                }
            }
        }
    }
}
