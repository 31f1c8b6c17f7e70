// Stand-in for SharpMap's Map and Session (SharpMap 1.x); not a full map renderer: layers are kept in collections and GetMap
// draws, onto an image of the map's size, the background layers and then the layers: a vector layer's geometries, a tile
// layer's tiles as its tile source gives them (online, stored offline or an image). Own code, only the members the client calls.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using NetTopologySuite.Geometries;
using SharpMap.Base;
using SharpMap.Layers;

namespace SharpMap
{
    public class Map : DisposableObject
    {
        public Map(Size size)
        {
            Size = size;
            BackColor = Color.Transparent;
            Center = new Coordinate(0, 0);
            Zoom = 1;
            Layers = new Collection<ILayer>();
            BackgroundLayer = new Collection<ILayer>();
        }

        public Size Size { get; set; }
        public Color BackColor { get; set; }
        public int SRID { get; set; }
        public Collection<ILayer> Layers { get; private set; }
        public Collection<ILayer> BackgroundLayer { get; private set; }
        public Coordinate Center { get; set; }

        /// <summary>Width of the view in world units.</summary>
        public double Zoom { get; set; }

        public double MapHeight { get { return Zoom * Size.Height / Size.Width; } }

        public Envelope Envelope
        {
            get { return new Envelope(Center.X - Zoom / 2, Center.X + Zoom / 2, Center.Y - MapHeight / 2, Center.Y + MapHeight / 2); }
        }

        /// <summary>Centres on the box and zooms so that all of it fits the image.</summary>
        public void ZoomToBox(Envelope bbox)
        {
            if (bbox == null || bbox.IsNull) return;
            Center = bbox.Centre;
            Zoom = Math.Max(bbox.Width, bbox.Height * Size.Width / Size.Height);
            if (Zoom <= 0) Zoom = 1;
        }

        public PointF WorldToImage(Coordinate p)
        {
            double scale = Size.Width / Zoom;
            return new PointF((float)((p.X - (Center.X - Zoom / 2)) * scale), (float)((Center.Y + MapHeight / 2 - p.Y) * scale));
        }

        public Coordinate ImageToWorld(PointF p)
        {
            double scale = Zoom / Size.Width;
            return new Coordinate(Center.X - Zoom / 2 + p.X * scale, Center.Y + MapHeight / 2 - p.Y * scale);
        }

        public Image GetMap()
        {
            var image = new Bitmap(Math.Max(1, Size.Width), Math.Max(1, Size.Height));
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(BackColor);
                foreach (var layer in BackgroundLayer) if (layer != null) layer.Render(g, this);
                foreach (var layer in Layers) if (layer != null) layer.Render(g, this);
            }
            return image;
        }

        protected override void ReleaseManagedResources()
        {
            foreach (var layer in BackgroundLayer) if (layer != null) layer.Dispose();
            foreach (var layer in Layers) if (layer != null) layer.Dispose();
        }
    }

    public class Session
    {
        private static readonly Session TheInstance = new Session();

        public static Session Instance { get { return TheInstance; } }

        public ProjNet.CoordinateSystemServices CoordinateSystemServices { get; private set; }

        public Session SetCoordinateSystemServices(ProjNet.CoordinateSystemServices services)
        {
            CoordinateSystemServices = services;
            return this;
        }
    }
}

namespace SharpMap.Base
{
    public abstract class DisposableObject : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed) return;
            ReleaseManagedResources();
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void ReleaseManagedResources() { }
    }
}

namespace SharpMap.CoordinateSystems
{
    public class CoordinateSystemServices : ProjNet.CoordinateSystemServices
    {
        public CoordinateSystemServices(ProjNet.CoordinateSystems.CoordinateSystemFactory coordinateSystemFactory,
            ProjNet.CoordinateSystems.Transformations.CoordinateTransformationFactory coordinateTransformationFactory,
            System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, string>> enumerable)
            : base(coordinateSystemFactory, coordinateTransformationFactory, enumerable) { }
    }
}
