// Stand-in for SharpMap's WinForms map control, SharpMap.Forms.MapBox, and its custom-tool base SharpMap.Forms.Tools.MapTool
// (SharpMap.UI 1.x); not a map editor: it shows the map image, pans by dragging and zooms with the wheel. Own code.
using System;
using System.Drawing;
using System.Windows.Forms;
using NetTopologySuite.Geometries;
using SharpMap.Forms.Tools;

namespace SharpMap.Forms
{
    public class MapBox : Control
    {
        public enum Tools { Pan, DrawPoint, DrawLine, DrawPolygon, None, Custom }

        private System.Drawing.Point? _dragStart;

        public MapBox()
        {
            Map = new Map(new Size(Math.Max(1, Width), Math.Max(1, Height)));
            DoubleBuffered = true;
            ActiveTool = Tools.Pan;
        }

        public Map Map { get; private set; }

        public Tools ActiveTool { get; set; }

        public MapTool CustomTool { get; set; }

        /// <summary>Raised with the world coordinate under the pointer.</summary>
        public event Action<Coordinate, MouseEventArgs> MapMouseMove, MapMouseClick;

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var image = Map.GetMap())
                e.Graphics.DrawImageUnscaled(image, 0, 0);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Map.Size = new Size(Math.Max(1, Width), Math.Max(1, Height));
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (ActiveTool == Tools.Pan && e.Button == MouseButtons.Left) _dragStart = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart.HasValue)
            {
                var from = Map.ImageToWorld(_dragStart.Value);
                var to = Map.ImageToWorld(e.Location);
                Map.Center = new Coordinate(Map.Center.X + from.X - to.X, Map.Center.Y + from.Y - to.Y);
                _dragStart = e.Location;
                Invalidate();
            }
            MapMouseMove?.Invoke(Map.ImageToWorld(e.Location), e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _dragStart = null;
            MapMouseClick?.Invoke(Map.ImageToWorld(e.Location), e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            var at = Map.ImageToWorld(e.Location);
            if (ActiveTool == Tools.Custom && CustomTool != null && CustomTool.Enabled && CustomTool.DoMouseWheel(at, e)) return;
            double factor = e.Delta > 0 ? 0.5 : 2;
            Map.Center = new Coordinate(at.X + (Map.Center.X - at.X) * factor, at.Y + (Map.Center.Y - at.Y) * factor);
            Map.Zoom *= factor;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Map.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace SharpMap.Forms.Tools
{
    public class MapTool
    {
        public MapTool(string name, string description) { }

        public Cursor Cursor { get; set; }
        public bool Enabled { get; set; }

        /// <summary>Returns true when the tool handled the wheel, so the map does not zoom.</summary>
        public virtual bool DoMouseWheel(Coordinate mapPosition, MouseEventArgs mouseEventArgs)
        {
            return false;
        }
    }
}
