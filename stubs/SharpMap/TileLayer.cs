// Stand-in for SharpMap.Layers.TileLayer (SharpMap 1.x): draws the tiles its BruTile tile source gives for the map view. Own code.
using System.Drawing;
using System.IO;
using System.Linq;
using BruTile;
using NetTopologySuite.Geometries;

namespace SharpMap.Layers
{
    public class TileLayer : Layer
    {
        public TileLayer(ITileSource tileSource, string layerName) : base(layerName)
        {
            TileSource = tileSource;
        }

        public ITileSource TileSource { get; private set; }

        public override Envelope Envelope
        {
            get
            {
                var e = TileSource.Schema.Extent;
                return new Envelope(e.MinX, e.MaxX, e.MinY, e.MaxY);
            }
        }

        /// <summary>Draws the tiles of the level nearest to the map's resolution that cover the view.</summary>
        public override void Render(Graphics g, Map map)
        {
            var schema = TileSource.Schema;
            if (schema.Resolutions.Count == 0) return;
            var view = map.Envelope;
            var extent = new Extent(view.MinX, view.MinY, view.MaxX, view.MaxY);
            foreach (var info in schema.GetTileInfos(extent, map.Zoom / map.Size.Width).Where(t => t.Index.Col >= 0 && t.Index.Row >= 0))
            {
                var bytes = TileSource.GetTile(info);
                if (bytes == null) continue;
                using (var image = Image.FromStream(new MemoryStream(bytes)))
                {
                    var topLeft = map.WorldToImage(new Coordinate(info.Extent.MinX, info.Extent.MaxY));
                    var bottomRight = map.WorldToImage(new Coordinate(info.Extent.MaxX, info.Extent.MinY));
                    g.DrawImage(image, new RectangleF(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y));
                }
            }
        }
    }
}
