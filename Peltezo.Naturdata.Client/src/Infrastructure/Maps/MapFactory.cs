/*
 * Builds SharpMap tile layers for the map views. GetLayer picks the source by layer type. Online
 * types fetch PNG tiles over HTTP with the schema from CreateTileSchema. Offline types read an
 * .mbtiles file with the schema stored in that file, and may yield null. The background layer
 * serves one image for every tile, and CreateGridAreas splits the Denmark box into the squares
 * offered for offline download.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using BruTile;
using NetTopologySuite.Geometries;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain;
using SharpMap.Layers;

namespace Peltezo.Naturdata.Client.Infrastructure.Maps
{
    /// <summary>
    /// Map layers of the Danish base, ortho and protected-nature maps (EPSG:25832 tiles from the map storage,
    /// online over HTTP, offline from the downloaded .mbtiles files) and the grid of offline download areas.
    /// </summary>
    public static class MapFactory
    {
        /// <summary>
        /// Levels run from 0 to 13, giving 14 resolutions; at level 13 a pixel is 1638.4 / 8192 =
        /// 0.2 m.
        /// </summary>
        public const int MaxLevel = 13;

        /// <summary>
        /// Denmark in EPSG:25832.
        /// </summary>
        public static Envelope DKBBox
        {
            // The arguments are minX, maxX, minY, maxY, which makes the box 460 km wide and 370 km
            // high.
            get { return new Envelope(440000, 900000, 6040000, 6410000); }
        }

        /// <summary>
        /// The tile matrix of the Danish maps: 256 pixel tiles from the top left corner (120000, 6500000),
        /// 1638.4 m per pixel at level 0, halved per level.
        /// </summary>
        public static OfflineTileSchema CreateTileSchema(string name)
        {
            var resolutions = new Dictionary<string, Resolution>();
            for (int level = 0; level <= MaxLevel; level++)
            {
                // Ids are the level as an invariant string, and MBTilesTileSource parses them back
                // into level numbers.
                var id = level.ToString(CultureInfo.InvariantCulture);
                var unitsPerPixel = 1638.4 / Math.Pow(2, level);
                // Each side of the matrix has 2 << level tiles: 2 at level 0 and 16384 at level
                // 13. The last value is the scale denominator for the standard 0.28 mm pixel,
                // about 5851429 at level 0.
                resolutions.Add(id, new Resolution(id, unitsPerPixel, 256, 256, 120000, 6500000, 2 << level, 2 << level, unitsPerPixel / 0.00028));
            }
            // The extent equals the level-0 matrix: 2 tiles × 256 px × 1638.4 m = 838860.8 m per
            // side, reaching down and right from the origin.
            return new OfflineTileSchema
            {
                Name = name,
                Identifier = name,
                Format = "png",
                Srs = "EPSG:25832",
                Extent = new Extent(120000, 5661139.2, 958860.8, 6500000),
                Resolutions = resolutions
            };
        }

        public static string GetLayerName(MapLayerType layerType)
        {
            // The name becomes the first path segment of tile URLs; every type without its own
            // case maps to base, including the offline base map.
            switch (layerType)
            {
                case MapLayerType.DAIOnline:
                    return "dai";
                case MapLayerType.OrtoOnline:
                case MapLayerType.OrtoOffline:
                    return "orto";
                default:
                    return "base";
            }
        }

        public static ILayer GetLayer(MapLayerType layerType, int srid = GeometryService.DefaultCoordinateSystemId)
        {
            // Only BaseOffline and OrtoOffline read local files. That branch can return null, so
            // callers must handle the case where no layer comes back.
            return layerType == MapLayerType.BaseOffline || layerType == MapLayerType.OrtoOffline
                ? GetOfflineTileLayer(layerType, srid)
                : GetOnlineTileLayer(layerType, srid);
        }

        public static ILayer GetOnlineTileLayer(MapLayerType layerType, int srid)
        {
            var name = GetLayerName(layerType);
            return new TileLayer(new HttpTileSource(CreateTileSchema(name)), layerType.ToString()) { SRID = srid };
        }

        /// <summary>
        /// The .mbtiles file that holds the downloaded tiles of the base or ortho map.
        /// </summary>
        public static string GetOfflineMapFilePath(MapLayerType layerType)
        {
            return layerType == MapLayerType.OrtoOffline ? AppConfigManager.Instance.OrtoOfflineMapFilePath : AppConfigManager.Instance.BaseOfflineMapFilePath;
        }

        /// <summary>
        /// The downloaded tiles of the base or ortho map, or null when nothing has been downloaded.
        /// </summary>
        public static TileLayer GetOfflineTileLayer(MapLayerType layerType, int srid)
        {
            var file = GetOfflineMapFilePath(layerType);
            if (!File.Exists(file))
            {
                return null;
            }
            var repository = new MBTilesRepository(file);
            var schema = OfflineTileSchema.Parse(repository.GetSchema());
            // Tiles are looked up with whatever levels and extent the file's own schema declares,
            // not with CreateTileSchema.
            return schema == null ? null : new TileLayer(new MBTilesTileSource(schema, repository), layerType.ToString()) { SRID = srid };
        }

        /// <summary>
        /// The overview image of Denmark shown when no map tiles are at hand.
        /// </summary>
        public static ILayer GetOfflineBgLayer()
        {
            var schema = CreateTileSchema("danish_full_map");
            var box = DKBBox;
            // 460000 / 256 = 1796.875 m per pixel, so one 256 px image spans the full width of the
            // box.
            var unitsPerPixel = Math.Max(box.Width, box.Height) / 256;
            schema.Extent = new Extent(box.MinX, box.MinY, box.MinX + unitsPerPixel * 256, box.MaxY);
            // There is one level with a single tile, whose top-left corner is the box's north-west
            // corner.
            schema.Resolutions = new Dictionary<string, Resolution> { { "0", new Resolution("0", unitsPerPixel, 256, 256, box.MinX, box.MaxY, 1, 1) } };
            return new TileLayer(new ImageTileSource(schema, AppConfigManager.Instance.BgImageMapFilePath), "OfflineBackground") { SRID = GeometryService.DefaultCoordinateSystemId };
        }

        public static Geometry ConvertExtentToGeometry(Extent extent)
        {
            // The NTS Envelope takes x1, x2, y1, y2, hence the MinX, MaxX, MinY, MaxY order.
            return GeometryFactory.Default.ToGeometry(new Envelope(extent.MinX, extent.MaxX, extent.MinY, extent.MaxY));
        }

        public static Envelope ConvertOfflineMapAreaToEnvelope(OfflineMapArea area)
        {
            return new Envelope(area.MinX, area.MaxX, area.MinY, area.MaxY);
        }

        public static Geometry ConvertOfflineMapAreaToGeometry(OfflineMapArea area)
        {
            return GeometryFactory.Default.ToGeometry(ConvertOfflineMapAreaToEnvelope(area));
        }

        public static GeometryCollection ConvertToGeometryCollection(Geometry[] geometries)
        {
            return GeometryFactory.Default.CreateGeometryCollection(geometries);
        }

        /// <summary>
        /// Square download areas over Denmark: 5 km for the ortho map (Tile250m), else 10 km; the id numbers
        /// the squares row by row from the south-west corner.
        /// </summary>
        public static List<OfflineMapArea> CreateGridAreas(OfflineMapType type)
        {
            // With 10 km squares, ceil(460000 / 10000) = 46 columns and 37 rows give 1702 areas; 5
            // km squares give 92 by 74, or 6808. Both sizes divide the box exactly, so no square
            // extends past it.
            var size = type == OfflineMapType.Tile250m || type == OfflineMapType.Orto ? 5000 : 10000;
            var box = DKBBox;
            var columns = (int)Math.Ceiling(box.Width / size);
            var rows = (int)Math.Ceiling(box.Height / size);
            var areas = new List<OfflineMapArea>(columns * rows);
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    // Ids start at 1, so at 10 km row 1, column 0 gets id 47. Every area starts
                    // with IsEmpty set to true.
                    areas.Add(new OfflineMapArea
                    {
                        Id = row * columns + column + 1,
                        Type = type,
                        MinX = box.MinX + column * size,
                        MinY = box.MinY + row * size,
                        MaxX = box.MinX + (column + 1) * size,
                        MaxY = box.MinY + (row + 1) * size,
                        IsEmpty = true
                    });
                }
            }
            return areas;
        }

        /// <summary>
        /// Tiles of the map storage: {OfflineMapStorageUrl}{layer}/{level}/{column}/{row}.png
        /// </summary>
        public class HttpTileSource : ITileSource
        {
            public HttpTileSource(ITileSchema schema)
            {
                Schema = schema;
            }

            public ITileSchema Schema { get; private set; }

            public string GetUrl(TileIndex index)
            {
                // For example, level 5, column 12, row 7 of the ortho map gives
                // {OfflineMapStorageUrl}orto/5/12/7.png. Nothing is inserted after the storage
                // URL, so the configured URL has to end with a separator.
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}/{2}/{3}/{4}.{5}", AppConfigManager.Instance.OfflineMapStorageUrl, Schema.Name, index.Level, index.Col, index.Row, Schema.Format);
            }

            public byte[] GetTile(TileInfo tileInfo)
            {
                using (var client = new WebClient())
                {
                    // Creates a new WebClient for each tile and blocks until the download
                    // finishes; a failed download throws a WebException to the caller fetching the
                    // tile.
                    return client.DownloadData(GetUrl(tileInfo.Index));
                }
            }
        }

        private class MBTilesTileSource : ITileSource
        {
            private readonly MBTilesRepository _repository;

            public MBTilesTileSource(ITileSchema schema, MBTilesRepository repository)
            {
                Schema = schema;
                _repository = repository;
            }

            public ITileSchema Schema { get; private set; }

            public byte[] GetTile(TileInfo tileInfo)
            {
                // The level is parsed back from its string id, and the column and row go to the
                // repository unchanged.
                return _repository.GetTileData(int.Parse(tileInfo.Index.Level, CultureInfo.InvariantCulture), tileInfo.Index.Col, tileInfo.Index.Row);
            }
        }

        private class ImageTileSource : ITileSource
        {
            private readonly string _file;

            public ImageTileSource(ITileSchema schema, string file)
            {
                Schema = schema;
                _file = file;
            }

            public ITileSchema Schema { get; private set; }

            public byte[] GetTile(TileInfo tileInfo)
            {
                // Every tile request returns the whole image file, and a file that doesn't exist
                // yields null instead of an exception.
                return File.Exists(_file) ? File.ReadAllBytes(_file) : null;
            }
        }
    }
}
