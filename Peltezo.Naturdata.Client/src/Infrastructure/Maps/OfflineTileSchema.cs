/*
 * A BruTile tile schema whose zoom levels are loaded from JSON, used to work out which tiles cover
 * a map view. Parse binds the plain properties by name, then fills Extent, SupportedSRS and
 * Resolutions from explicit fields. Every per-level getter reads Resolutions by level key, so the
 * dictionary must be filled before tiles are requested, and an unknown key throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BruTile;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BruTile.Wmts;

namespace Peltezo.Naturdata.Client.Infrastructure.Maps
{
    public class OfflineTileSchema : ITileSchema
    {
        public string Identifier { get; set; }

        public string Format { get; set; }

        public Extent Extent { get; set; }

        public string Srs { get; set; }

        public string Name { get; set; }

        public string Abstract { get; set; }

        public string Style { get; set; }

        public CrsIdentifier SupportedSRS { get; set; }

        public string TileMatrixSet { get; set; }

        public string Title { get; set; }

        public string Layer { get; set; }

        public IDictionary<string, Resolution> Resolutions { get; set; }

        public Extent GetExtentOfTilesInView(Extent extent, string level)
        {
            return TileSchema.GetExtentOfTilesInView(this, extent, level);
        }

        /// <summary>
        /// Each level's matrix starts at column and row zero, so GetTileInfos clips the low side of
        /// a range at zero.
        /// </summary>
        public int GetMatrixFirstCol(string level)
        {
            return 0;
        }

        public int GetMatrixFirstRow(string level)
        {
            return 0;
        }

        public int GetMatrixHeight(string level)
        {
            return Resolutions[level].MatrixHeight;
        }

        public int GetMatrixWidth(string level)
        {
            return Resolutions[level].MatrixWidth;
        }

        public double GetOriginX(string level)
        {
            return Resolutions[level].Left;
        }

        public double GetOriginY(string level)
        {
            return Resolutions[level].Top;
        }

        public int GetTileWidth(string level)
        {
            return Resolutions[level].TileWidth;
        }

        public int GetTileHeight(string level)
        {
            return Resolutions[level].TileHeight;
        }

        /// <summary>
        /// Rows are counted downward from each level's Top origin.
        /// </summary>
        public YAxis YAxis { get; } = YAxis.OSM;

        public IEnumerable<TileInfo> GetTileInfos(Extent extent, string level)
        {
            return GetTileInfos(this, extent, level);
        }

        /// <summary>
        /// Utilities.GetNearestLevel picks the level key whose resolution is nearest the requested
        /// units per pixel, and that key drives the per-level lookup.
        /// </summary>
        public IEnumerable<TileInfo> GetTileInfos(Extent extent, double unitsPerPixel)
        {
            var resolutionLevel = Utilities.GetNearestLevel(Resolutions, unitsPerPixel);

            return GetTileInfos(extent, resolutionLevel);
        }
        
        
        /// <summary>
        /// Clips the tile range covering the extent to the level's matrix. colCount and rowCount
        /// hold exclusive end indices, not counts. Example: FirstCol -2 with ColCount 5 on a
        /// width-4 matrix gives columns 0 to 2. The iterator is lazy and runs column by column,
        /// then row by row.
        /// </summary>
        internal static IEnumerable<TileInfo> GetTileInfos(ITileSchema schema, Extent extent, string level)
        {
            var tileRange = TileTransform.WorldToTile(extent, level, schema);
            var firstCol = Math.Max(tileRange.FirstCol, schema.GetMatrixFirstCol(level));
            var colCount = Math.Min(tileRange.FirstCol + tileRange.ColCount, schema.GetMatrixFirstCol(level) + schema.GetMatrixWidth(level));
            var firstRow = Math.Max(tileRange.FirstRow, schema.GetMatrixFirstRow(level));
            var rowCount = Math.Min(tileRange.FirstRow + tileRange.RowCount, schema.GetMatrixFirstRow(level) + schema.GetMatrixHeight(level));

            for (var col = firstCol; col < colCount; col++)
            {
                for (var row = firstRow; row < rowCount; row++)
                {
                    yield return new TileInfo
                    {
                        Extent = TileTransform.TileToWorld(new TileRange(col, row), level, schema),
                        Index = new TileIndex(col, row, level)
                    };
                }
            }
        }

        public static ITileSchema Parse(string json)
        {
            // Empty or null input yields null, so callers must check the result.
            if (string.IsNullOrEmpty(json))
                return null;

            JObject jObj = JsonConvert.DeserializeObject<JObject>(json);

            OfflineTileSchema schema = jObj.ToObject<OfflineTileSchema>();
            // Extent is rebuilt from the MinX, MinY, MaxX and MaxY fields, and a missing Extent
            // field makes this line throw.
            schema.Extent = new Extent(jObj["Extent"]["MinX"].ToObject<double>(), jObj["Extent"]["MinY"].ToObject<double>(), jObj["Extent"]["MaxX"].ToObject<double>(), jObj["Extent"]["MaxY"].ToObject<double>());

            CrsIdentifier identifier;
            // When Srs does not parse, SupportedSRS keeps whatever ToObject bound.
            if (CrsIdentifier.TryParse(schema.Srs, out identifier))
            {
                schema.SupportedSRS = identifier;
            }


            schema.Resolutions = new Dictionary<string, Resolution>();
            // Resolutions is iterated as JSON properties, and token.First is each property's value
            // object holding the level fields.
            foreach (JToken token in jObj.SelectToken("Resolutions"))
            {
                var first = token.First;

                string id = first["Id"].ToString();
                Resolution res = new Resolution(
                    id,
                    first["UnitsPerPixel"].ToObject<double>(),
                    first["TileWidth"].ToObject<int>(),
                    first["TileHeight"].ToObject<int>(),
                    first["Left"].ToObject<double>(),
                    first["Top"].ToObject<double>(),
                    first["MatrixWidth"].ToObject<int>(),
                    first["MatrixHeight"].ToObject<int>(),
                    first["ScaleDenominator"].ToObject<double>()
                );
                // The dictionary is keyed by the inner Id, not the property name, and a repeated
                // Id makes Add throw ArgumentException.
                schema.Resolutions.Add(id, res);

            }
            return schema;
        }

    }
}
