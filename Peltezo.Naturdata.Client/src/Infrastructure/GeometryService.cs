/*
 * Wraps two geometry stacks behind IGeometryService. GDAL/OGR reads GIS files and reprojects
 * shapes between EPSG codes, NetTopologySuite parses, combines and writes WKT, and SQL Server
 * spatial types check and repair validity. The constructor points GDAL at its data folder and
 * registers the OGR drivers before any method can run, and file opening and EPSG lookups depend on
 * both. The supported coordinate system list built there is shared state that both
 * TransformCoordinateSystem overloads check their arguments against. Shapes pass between methods
 * as WKT strings, and several methods return their result through RemoveZ, which flattens it to
 * two dimensions.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.SqlServer.Types;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using NetTopologySuite.Operation.Overlay;
using OSGeo.OGR;
using OSGeo.OSR;
using GeoSharp = NetTopologySuite.Geometries;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class GeometryService : IGeometryService
    {
        public const int DefaultCoordinateSystemId = 25832;
        public const int UICoordinateSystemId = 32632;
        public const int StandardCoordinateSystemId = 4326;

        /// <summary>
        /// Accepted EPSG codes with display labels. GetSupportCoordinateSystems returns this same
        /// list instance, so a caller that edits it changes what the transform methods accept.
        /// </summary>
        private List<IdText> _supportCoordinateSystems;

        public GeometryService()
        {
            InitializeGdal();
            InitializeSupportedCoordinateSystems();
        }

        /// <summary>
        /// Reads the gdal-data-folder app setting and resolves it relative to the executable's
        /// folder. It fails fast: a missing setting throws ArgumentNullException, and a folder that
        /// does not exist throws ArgumentException.
        /// </summary>
        private void InitializeGdal()
        {
            string gdalDataFolder = System.Configuration.ConfigurationManager.AppSettings["gdal-data-folder"];
            if (string.IsNullOrWhiteSpace(gdalDataFolder))
            {
                throw new ArgumentNullException("gdal-data-folder missing");
            }

            string gdalDataPath = Path.Combine(ConfigurationHelper.ExecutionPath, gdalDataFolder);
            if (!Directory.Exists(gdalDataPath))
            {
                throw new ArgumentException("Invalid GDAL folder. It does not exist. Please check your app.config. Path: " + gdalDataFolder, "gdalDataFolder");
            }

            // GDAL_DATA is set for this process only, and before RegisterAll, so the drivers and
            // projection lookups can find GDAL's support files.
            Environment.SetEnvironmentVariable("GDAL_DATA", gdalDataPath, EnvironmentVariableTarget.Process);
            OSGeo.OGR.Ogr.RegisterAll();
        }

        private void InitializeSupportedCoordinateSystems()
        {
            _supportCoordinateSystems = new List<IdText>()
            {
                new IdText(){Id = DefaultCoordinateSystemId, Text = "Standard (25832)"},
                new IdText(){Id = 3857, Text = "Web Marcator"},
                new IdText(){Id = UICoordinateSystemId, Text = "UTM 32N (ETRS89)"},
                new IdText(){Id = 4322, Text = "Lon/Lat (DD)"},
            };
        }

        public int GetDefaultCoordinateSystemId()
        {
            return DefaultCoordinateSystemId;
        }

        public int GetUICoordinateSystemId()
        {
            return UICoordinateSystemId;
        }

        public List<IdText> GetSupportCoordinateSystems()
        {
            return _supportCoordinateSystems;
        }

        /// <summary>
        /// Maps WKT to the coarse GeomType. Null or empty gives NONE, a point gives POINT and a
        /// line string gives LINE. Every other OGR type, including multi-geometries and
        /// collections, gives POLYGON.
        /// </summary>
        public GeomType GetGeomType(string shapeWkt)
        {
            if (string.IsNullOrEmpty(shapeWkt))
            {
                return GeomType.NONE;
            }

            using (var g = OSGeo.OGR.Geometry.CreateFromWkt(shapeWkt))
            {
                switch (g.GetGeometryType())
                {
                    case wkbGeometryType.wkbPoint:
                        return GeomType.POINT;
                    case wkbGeometryType.wkbLineString:
                        return GeomType.LINE;
                    default:
                        return GeomType.POLYGON;
                }
            }
        }

        /// <summary>
        /// Opens the file read-only (update flag 0) and returns, without Z, only the geometry of
        /// the first feature in the first layer. An empty string comes back when that layer has no
        /// features or the first feature has no geometry.
        /// </summary>
        public string ConvertToWktFromGisFile(string filePath)
        {
            string wkt = string.Empty;
            using (var ds = OSGeo.OGR.Ogr.Open(filePath, 0))
            {
                // Ogr.Open gives null when it cannot open the file; that case and a file with no
                // layers are both rejected.
                if (ds == null || ds.GetLayerCount() == 0)
                {
                    throw new Exception("Invalid gis file");
                }

                using (Layer layer = ds.GetLayerByIndex(0))
                {
                    Feature feature = layer.GetNextFeature();
                    if (feature != null)
                    {
                        using (var geom = feature.GetGeometryRef())
                        {
                            if (geom != null)
                            {
                                geom.ExportToWkt(out wkt);
                            }
                        }
                        feature.Dispose();
                    }
                }
            }

            return RemoveZ(wkt);
        }

        /// <summary>
        /// Round-trips the WKT through NetTopologySuite to drop Z values; null or empty input is
        /// returned as it is.
        /// </summary>
        public string RemoveZ(string shapeWkt)
        {
            if (string.IsNullOrEmpty(shapeWkt))
            {
                return shapeWkt;
            }

            var reader = new WKTReader();
            var geom = reader.Read(shapeWkt);
            return RemoveZ(geom);
        }

        private string RemoveZ(GeoSharp.Geometry geom)
        {
            if (geom == null)
            {
                return null;
            }

            // An output dimension of 2 writes only X and Y, so a point read from POINT (1 2 3) is
            // written as POINT (1 2).
            var wkt = new WKTWriter(2);
            return wkt.Write(geom);
        }

        /// <summary>
        /// Returns one list of X/Y points per polygon. A POLYGON gives a single list, a
        /// MULTIPOLYGON gives one list per member, and any other type throws.
        /// </summary>
        public List<List<GeometryPoint>> GetCoordinates(string shapeWkt)
        {
            var rs = new List<List<GeometryPoint>>();
            var reader = new WKTReader();
            GeoSharp.Geometry geom = reader.Read(shapeWkt);

            if (geom.OgcGeometryType == GeoSharp.OgcGeometryType.Polygon)
            {
                // Coordinates flattens the shell and any holes into one list, so the boundaries
                // between rings are not kept.
                List<GeometryPoint> polygon = geom.Coordinates.Select(p => new GeometryPoint() { X = p.X, Y = p.Y }).ToList();
                rs.Add(polygon);
                return rs;
            }
            else if (geom.OgcGeometryType == GeoSharp.OgcGeometryType.MultiPolygon)
            {
                var multiPolygon = geom as GeoSharp.MultiPolygon;
                foreach(GeoSharp.Geometry pol in multiPolygon.Geometries)
                {
                    List<GeometryPoint> polygon = pol.Coordinates.Select(p => new GeometryPoint() { X = p.X, Y = p.Y }).ToList();
                    rs.Add(polygon);
                }
                return rs;
            }

            throw new Exception("Not support geometry type: " + geom.OgcGeometryType.ToString());
        }

        /// <summary>
        /// Parses each WKT and gathers the shapes into one geometry. BuildGeometry picks the
        /// narrowest fitting type: two polygons become a MULTIPOLYGON, mixed types become a
        /// GEOMETRYCOLLECTION, and a single shape stays as it is. An empty list gives an empty
        /// string.
        /// </summary>
        public string CombineShapeWkts(List<string> shapeWkts)
        {
            if (shapeWkts.Count == 0)
            {
                return string.Empty;
            }

            List<GeoSharp.Geometry> geoms = new List<GeoSharp.Geometry>();
            var reader = new WKTReader();
            foreach (var wkt in shapeWkts)
            {
                var geom = reader.Read(wkt);
                geoms.Add(geom);
            }

            var collectedGeom = GeometryFactory.Default.BuildGeometry(geoms);
            return collectedGeom.AsText();
        }

        /// <summary>
        /// Returns the shape with the largest area as two-dimensional WKT. Points and lines have
        /// area 0. On equal areas the earlier input wins, because OrderByDescending keeps input
        /// order; for example, areas 5, 12, 12 select the second shape.
        /// </summary>
        public string GetMaxAreaShapeWkt(List<string> shapeWkts)
        {
            if (shapeWkts.Count == 0)
            {
                return string.Empty;
            }

            List<GeoSharp.Geometry> geoms = new List<GeoSharp.Geometry>();
            var reader = new WKTReader();
            foreach (var wkt in shapeWkts)
            {
                var geom = reader.Read(wkt);
                geoms.Add(geom);
            }

            var outter = geoms.OrderByDescending(p => p.Area).FirstOrDefault();
            return RemoveZ(outter);
        }

        /// <summary>
        /// Reprojects one point. Both codes must be in the supported list; unlike the WKT overload,
        /// this one does not accept StandardCoordinateSystemId. Equal codes return the input pair
        /// without calling GDAL; otherwise the result is a new array {x, y} in the target system.
        /// </summary>
        public double[] TransformCoordinateSystem(double x, double y, int fromSystemId, int toSystemId)
        {
            if (_supportCoordinateSystems.All(p => p.Id != fromSystemId))
            {
                throw new ArgumentException("not support fromSystemId");
            }
            if (_supportCoordinateSystems.All(p => p.Id != toSystemId))
            {
                throw new ArgumentException("not support toSystemId");
            }
            if (fromSystemId == toSystemId)
            {
                return new double[] { x, y };
            }

            using (var fromSpatialReference = CreateSpatialReference(fromSystemId))
            using (var toSpatialReference = CreateSpatialReference(toSystemId))
            using (var transformation = new CoordinateTransformation(fromSpatialReference, toSpatialReference))
            using (var point = new OSGeo.OGR.Geometry(wkbGeometryType.wkbPoint))
            {
                point.AddPoint_2D(x, y);
                point.Transform(transformation);
                var rs = new double[2];
                point.GetPoint_2D(0, rs);

                return rs;
            }
        }

        /// <summary>
        /// Reprojects a whole WKT shape with GDAL and also accepts StandardCoordinateSystemId as
        /// source or target. Equal codes return the input unchanged. Otherwise the shape is parsed,
        /// transformed in place and exported again into shapeWkt.
        /// </summary>
        public string TransformCoordinateSystem(string shapeWkt, int fromSystemId, int toSystemId)
        {
            if (_supportCoordinateSystems.All(p => p.Id != fromSystemId) && fromSystemId != StandardCoordinateSystemId)
            {
                throw new ArgumentException("not support fromSystemId");
            }
            if (_supportCoordinateSystems.All(p => p.Id != toSystemId) && toSystemId != StandardCoordinateSystemId)
            {
                throw new ArgumentException("not support toSystemId");
            }
            if (fromSystemId == toSystemId)
            {
                return shapeWkt;
            }

            using (var fromSpatialReference = CreateSpatialReference(fromSystemId))
            using (var toSpatialReference = CreateSpatialReference(toSystemId))
            using (var transformation = new CoordinateTransformation(fromSpatialReference, toSpatialReference))
            using (var geometry = OSGeo.OGR.Geometry.CreateFromWkt(shapeWkt))
            {
                geometry.Transform(transformation);
                geometry.ExportToWkt(out shapeWkt);
            }

            return shapeWkt;
        }

        /// <summary>
        /// Builds a spatial reference from an EPSG code. The caller owns the result and must
        /// dispose it, as both transform methods do through using blocks.
        /// </summary>
        private SpatialReference CreateSpatialReference(int systemId)
        {
            var spatialReference = new SpatialReference(string.Empty);
            spatialReference.ImportFromEPSG(systemId);
            return spatialReference;
        }

        /// <summary>
        /// Parses the WKT as a SQL Server geometry with the default SRID and reports whether it is
        /// valid. Text that cannot be parsed throws rather than returning false.
        /// </summary>
        public bool ValidateShapeWkt(string shapeWkt)
        {
            return SqlGeometry.STGeomFromText(new SqlChars(shapeWkt), DefaultCoordinateSystemId).STIsValid().IsTrue;
        }

        /// <summary>
        /// Returns valid input unchanged. Invalid input is repaired with MakeValid, buffered
        /// outward by 1 coordinate unit, then simplified by Reduce with tolerance 1, so the result
        /// can differ slightly from the original. The WKT comes from SqlGeometry.ToString.
        /// </summary>
        public string MakeValidIfShapeIsInvalid(string shapeWkt)
        {
            var geometry = SqlGeometry.STGeomFromText(new SqlChars(shapeWkt), DefaultCoordinateSystemId);
            if (geometry.STIsValid().IsTrue)
            {
                return shapeWkt;
            }

            geometry = geometry.MakeValid().STBuffer(1).Reduce(1);
            
            return geometry.ToString();
        }

        /// <summary>
        /// Builds polygon WKT from point lists: null or empty gives an empty string, one list gives
        /// a POLYGON and several give a MULTIPOLYGON. Each list becomes only the outer ring of its
        /// polygon, so it must be closed (last point equal to the first), or NetTopologySuite
        /// rejects it.
        /// </summary>
        public string ConvertToShapeWkt(List<List<GeometryPoint>> coordinates)
        {
            if(coordinates == null || coordinates.Count == 0)
            {
                return string.Empty;
            }

            if (coordinates.Count == 1)
            {
                var points = coordinates[0];
                var coords = points.Select(p => new GeoSharp.Coordinate() { X = p.X, Y = p.Y }).ToArray();
                var shape = GeometryFactory.Default.CreatePolygon(coords);
                return shape.AsText();
            }

            // Multi-polygon
            var polygons = new List<GeoSharp.Polygon>();
            foreach(var points in coordinates)
            {
                var coords = points.Select(p => new GeoSharp.Coordinate() { X = p.X, Y = p.Y }).ToArray();
                var polygon = GeometryFactory.Default.CreatePolygon(coords);
                polygons.Add(polygon);
            }

            var multiPolygon = GeometryFactory.Default.CreateMultiPolygon(polygons.ToArray());
            return multiPolygon.AsText();
        } 
    }
}
