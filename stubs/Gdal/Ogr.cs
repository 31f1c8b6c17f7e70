// Stand-in for GDAL's C# bindings, OSGeo.OGR (ogr_csharp): reads shapefiles (NetTopologySuite.IO.Esri.Shapefile) and GML files
// (NetTopologySuite's GML reader) to geometries, which NetTopologySuite holds; own code, only the members the client calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using NetTopologySuite.IO.GML2;
using OSGeo.OSR;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace OSGeo.OGR
{
    public enum wkbGeometryType
    {
        wkbUnknown = 0, wkbPoint = 1, wkbLineString = 2, wkbPolygon = 3, wkbMultiPoint = 4, wkbMultiLineString = 5,
        wkbMultiPolygon = 6, wkbGeometryCollection = 7
    }

    public static class Ogr
    {
        private static readonly string[] GmlGeometries =
            { "Point", "LineString", "Polygon", "MultiPoint", "MultiLineString", "MultiPolygon", "MultiGeometry", "MultiSurface", "MultiCurve" };

        /// <summary>
        /// The body is empty here; in GDAL this call registers the format drivers, while this
        /// stub's Open picks a reader by file extension alone.
        /// </summary>
        public static void RegisterAll() { }

        /// <summary>Opens a shapefile (.shp) or GML file (.gml) read-only; null when the file is missing or of another kind.</summary>
        public static DataSource Open(string path, int update)
        {
            // The update argument is ignored, so files always open read-only, and only the .shp
            // and .gml extensions are recognised.
            if (!File.Exists(path)) return null;
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".shp":
                    // like OGR's shapefile driver, a shape with one part comes out as a single polygon or line
                    return new DataSource(new Layer(NetTopologySuite.IO.Esri.Shapefile.ReadAllGeometries(path)
                        .Select(g => g is GeometryCollection && g.NumGeometries == 1 ? g.GetGeometryN(0) : g)));
                case ".gml":
                    var reader = new GMLReader();
                    var geometries = XDocument.Load(path).Descendants()
                        .Where(e => e.Name.NamespaceName.StartsWith("http://www.opengis.net/gml") && GmlGeometries.Contains(e.Name.LocalName)
                                    && !e.Ancestors().Any(a => a.Name.NamespaceName == e.Name.NamespaceName && GmlGeometries.Contains(a.Name.LocalName)))
                        .Select(e => reader.Read(new XDocument(e)));
                    return new DataSource(new Layer(geometries));
                default:
                    return null;
            }
        }
    }

    public class DataSource : IDisposable
    {
        private readonly List<Layer> _layers;

        internal DataSource(params Layer[] layers) { _layers = layers.ToList(); }

        public int GetLayerCount() { return _layers.Count; }

        public Layer GetLayerByIndex(int index) { return _layers[index]; }

        public void Dispose() { }
    }

    public class Layer : IDisposable
    {
        private readonly Queue<NtsGeometry> _features;

        internal Layer(IEnumerable<NtsGeometry> geometries) { _features = new Queue<NtsGeometry>(geometries); }

        public Feature GetNextFeature() { return _features.Count == 0 ? null : new Feature(_features.Dequeue()); }

        public void Dispose() { }
    }

    public class Feature : IDisposable
    {
        /// <summary>
        /// Only the geometry is kept here; the attribute fields that a GDAL feature carries are
        /// absent.
        /// </summary>
        private readonly NtsGeometry _geometry;

        internal Feature(NtsGeometry geometry) { _geometry = geometry; }

        public Geometry GetGeometryRef() { return _geometry == null ? null : new Geometry(_geometry); }

        public void Dispose() { }
    }

    public class Geometry : IDisposable
    {
        private NtsGeometry _geometry;

        public Geometry(wkbGeometryType type)
        {
            // GDAL creates an empty geometry of any type, but this stub allows only points.
            if (type != wkbGeometryType.wkbPoint) throw new NotSupportedException("Creating an empty " + type + " is not supported.");
            _geometry = GeometryFactory.Default.CreatePoint();
        }

        internal Geometry(NtsGeometry geometry) { _geometry = geometry; }

        public static Geometry CreateFromWkt(string wkt) { return new Geometry(new WKTReader().Read(wkt)); }

        public int ExportToWkt(out string argout)
        {
            argout = new WKTWriter(_geometry.Coordinates.Any(c => !double.IsNaN(c.Z)) ? 3 : 2).Write(_geometry);
            return 0;
        }

        public wkbGeometryType GetGeometryType()
        {
            switch (_geometry.OgcGeometryType)
            {
                case OgcGeometryType.Point: return wkbGeometryType.wkbPoint;
                case OgcGeometryType.LineString: return wkbGeometryType.wkbLineString;
                case OgcGeometryType.Polygon: return wkbGeometryType.wkbPolygon;
                case OgcGeometryType.MultiPoint: return wkbGeometryType.wkbMultiPoint;
                case OgcGeometryType.MultiLineString: return wkbGeometryType.wkbMultiLineString;
                case OgcGeometryType.MultiPolygon: return wkbGeometryType.wkbMultiPolygon;
                case OgcGeometryType.GeometryCollection: return wkbGeometryType.wkbGeometryCollection;
                default: return wkbGeometryType.wkbUnknown;
            }
        }

        /// <summary>Sets the point.</summary>
        public void AddPoint_2D(double x, double y)
        {
            // The whole geometry is replaced with a point, whatever its type, whereas GDAL appends
            // a vertex to a line string and sets the point only on a point geometry.
            _geometry = GeometryFactory.Default.CreatePoint(new Coordinate(x, y));
        }

        public void GetPoint_2D(int point, double[] argout)
        {
            var c = _geometry.Coordinates[point];
            argout[0] = c.X;
            argout[1] = c.Y;
        }

        public int Transform(CoordinateTransformation ct)
        {
            _geometry = _geometry.Copy();
            _geometry.Apply(new TransformFilter(ct));
            _geometry.GeometryChanged();
            return 0;
        }

        public void Dispose() { }

        private sealed class TransformFilter : ICoordinateSequenceFilter
        {
            private readonly CoordinateTransformation _ct;

            public TransformFilter(CoordinateTransformation ct) { _ct = ct; }

            public bool Done { get { return false; } }

            public bool GeometryChanged { get { return true; } }

            public void Filter(CoordinateSequence seq, int i)
            {
                double x = seq.GetX(i), y = seq.GetY(i);
                _ct.MathTransform.Transform(ref x, ref y);
                seq.SetX(i, x);
                seq.SetY(i, y);
            }
        }
    }
}
