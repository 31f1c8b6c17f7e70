// Stand-in for SharpMap's layers, data providers and styles (SharpMap 1.x); geometries are NetTopologySuite's and are kept,
// not queried. Own code, only the members the client calls.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using NetTopologySuite.Geometries;
using SharpMap.Base;
using SharpMap.Data.Providers;
using SharpMap.Styles;

namespace SharpMap.Data.Providers
{
    public interface IProvider : System.IDisposable
    {
        Envelope GetExtents();
    }

    public class GeometryProvider : DisposableObject, IProvider
    {
        public GeometryProvider(IEnumerable<Geometry> geometries) { Geometries = new List<Geometry>(geometries); }

        public GeometryProvider(string wellKnownText) : this(new[] { Converters.WellKnownText.GeometryFromWKT.Parse(wellKnownText) }) { }

        public IList<Geometry> Geometries { get; set; }

        /// <summary>The box around all geometries; a null envelope when there are none.</summary>
        public Envelope GetExtents()
        {
            var box = new Envelope();
            foreach (var g in Geometries) if (g != null) box.ExpandToInclude(g.EnvelopeInternal);
            return box;
        }
    }
}

namespace SharpMap.Styles
{
    public class Style
    {
        public bool Enabled { get; set; } = true;
    }

    public class VectorStyle : Style
    {
        public Pen Line { get; set; } = new Pen(Color.Black, 1);
        public Pen Outline { get; set; } = new Pen(Color.Black, 1);
        public bool EnableOutline { get; set; }
        public Brush Fill { get; set; } = new SolidBrush(Color.FromArgb(192, Color.Black));
        public float LineOffset { get; set; }
        public Brush PointColor { get; set; } = new SolidBrush(Color.Red);
        public float PointSize { get; set; } = 10;
    }
}

namespace SharpMap.Layers
{
    public interface ILayer : System.IDisposable
    {
        Envelope Envelope { get; }
        void Render(Graphics g, Map map);
    }

    public abstract class Layer : DisposableObject, ILayer
    {
        /// <summary>
        /// This stub drops the layer name, whereas SharpMap's Layer keeps it in its LayerName
        /// property.
        /// </summary>
        protected Layer(string layerName) { }

        public int SRID { get; set; }
        public abstract Envelope Envelope { get; }

        public virtual void Render(Graphics g, Map map) { }
    }

    public class VectorLayer : Layer
    {
        public VectorLayer(string layerName) : this(layerName, null) { }

        public VectorLayer(string layerName, IProvider dataSource) : base(layerName)
        {
            DataSource = dataSource;
            Style = new VectorStyle();
        }

        public IProvider DataSource { get; set; }
        public VectorStyle Style { get; set; }
        public SmoothingMode SmoothingMode { get; set; }

        /// <summary>The data source's extent, or null when it has no geometries.</summary>
        public override Envelope Envelope
        {
            get
            {
                var box = DataSource == null ? null : DataSource.GetExtents();
                return box == null || box.IsNull ? null : box;
            }
        }

        /// <summary>Draws polygons filled (and outlined when enabled), lines with the line pen and points as dots.</summary>
        public override void Render(Graphics g, Map map)
        {
            // This stub draws only a GeometryProvider's geometries, and draws every one of them
            // without checking which fall in the view. SharpMap's VectorLayer asks any provider
            // for the features inside the map's extent.
            var provider = DataSource as GeometryProvider;
            if (Style == null || !Style.Enabled || provider == null) return;
            g.SmoothingMode = SmoothingMode;
            foreach (var geometry in provider.Geometries.Where(x => x != null))
                for (int i = 0; i < geometry.NumGeometries; i++) Draw(g, map, geometry.GetGeometryN(i));
        }

        private void Draw(Graphics g, Map map, Geometry geometry)
        {
            if (geometry is Polygon polygon)
            {
                using (var path = new GraphicsPath())
                {
                    foreach (var ring in new[] { polygon.ExteriorRing }.Concat(polygon.InteriorRings))
                        path.AddPolygon(ring.Coordinates.Select(map.WorldToImage).ToArray());
                    if (Style.Fill != null) g.FillPath(Style.Fill, path);
                    if (Style.EnableOutline && Style.Outline != null) g.DrawPath(Style.Outline, path);
                }
            }
            else if (geometry is LineString line && line.NumPoints > 1)
                g.DrawLines(Style.Line, line.Coordinates.Select(map.WorldToImage).ToArray());
            else if (geometry is NetTopologySuite.Geometries.Point point && !point.IsEmpty)
            {
                var p = map.WorldToImage(point.Coordinate);
                g.FillEllipse(Style.PointColor, p.X - Style.PointSize / 2, p.Y - Style.PointSize / 2, Style.PointSize, Style.PointSize);
            }
        }
    }
}
