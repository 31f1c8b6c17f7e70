// Stand-in for SharpMap's WinForms map control, SharpMap.Forms.MapBox, and its custom-tool base SharpMap.Forms.Tools.MapTool
// (SharpMap.UI 1.x); not a map editor: it shows the map image, pans by dragging, zooms with the wheel and sketches a point, line
// or polygon with the draw tools (a click adds a vertex, a double-click finishes). Own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using NetTopologySuite.Geometries;
using SharpMap.Forms.Tools;

namespace SharpMap.Forms
{
    public class MapBox : Control
    {
        /// <summary>
        /// Has no ZoomIn, ZoomOut or Query tool, unlike SharpMap's MapBox.Tools, which has them, so
        /// the values and their order differ from the library's enum.
        /// </summary>
        public enum Tools { Pan, DrawPoint, DrawLine, DrawPolygon, None, Custom }

        private System.Drawing.Point? _dragStart;
        private readonly List<Coordinate> _sketch = new List<Coordinate>();
        private Tools _activeTool;

        public MapBox()
        {
            Map = new Map(new Size(Math.Max(1, Width), Math.Max(1, Height)));
            DoubleBuffered = true;
            ActiveTool = Tools.Pan;
        }

        public Map Map { get; private set; }

        /// <summary>Setting it drops the sketch.</summary>
        public Tools ActiveTool
        {
            get { return _activeTool; }
            set { _activeTool = value; CancelDrawing(); }
        }

        public MapTool CustomTool { get; set; }

        /// <summary>Raised with the world coordinate under the pointer.</summary>
        public event Action<Coordinate, MouseEventArgs> MapMouseMove, MapMouseClick, MapMouseDoubleClick;

        /// <summary>Raised with the geometry a draw tool finished, in the map's coordinates.</summary>
        public event Action<Geometry> GeometryDefined;

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var image = Map.GetMap())
                e.Graphics.DrawImageUnscaled(image, 0, 0);
            var points = _sketch.Select(Map.WorldToImage).ToArray();
            foreach (var p in points) e.Graphics.FillEllipse(Brushes.Red, p.X - 3, p.Y - 3, 6, 6);
            if (points.Length > 1) e.Graphics.DrawLines(Pens.Red, points);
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

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left || (ActiveTool != Tools.DrawPoint && ActiveTool != Tools.DrawLine && ActiveTool != Tools.DrawPolygon)) return;
            _sketch.Add(Map.ImageToWorld(e.Location));
            if (ActiveTool == Tools.DrawPoint) FinishDrawing();
            else Invalidate();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            MapMouseDoubleClick?.Invoke(Map.ImageToWorld(e.Location), e);
            FinishDrawing();
        }

        /// <summary>Hands the sketch to GeometryDefined once it has the vertices its draw tool needs, and starts anew.</summary>
        public void FinishDrawing()
        {
            Geometry geometry = null;
            if (ActiveTool == Tools.DrawPoint && _sketch.Count > 0) geometry = new NetTopologySuite.Geometries.Point(_sketch.Last());
            else if (ActiveTool == Tools.DrawLine && _sketch.Count > 1) geometry = new LineString(_sketch.ToArray());
            else if (ActiveTool == Tools.DrawPolygon && _sketch.Count > 2) geometry = new Polygon(new LinearRing(_sketch.Concat(new[] { _sketch[0] }).ToArray()));
            if (geometry == null) return;
            CancelDrawing();
            GeometryDefined?.Invoke(geometry);
        }

        public void UndoDrawing()
        {
            if (_sketch.Count > 0) _sketch.RemoveAt(_sketch.Count - 1);
            Invalidate();
        }

        public void CancelDrawing()
        {
            _sketch.Clear();
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            var at = Map.ImageToWorld(e.Location);
            if (ActiveTool == Tools.Custom && CustomTool != null && CustomTool.Enabled && CustomTool.DoMouseWheel(at, e)) return;
            // Each wheel event halves or doubles the zoom whatever the size of Delta, unlike
            // SharpMap's MapBox, which scales the step by its WheelZoomMagnitude setting.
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
        /// <summary>
        /// Ignores both arguments, unlike SharpMap's MapTool, which keeps them as its Name and
        /// Description.
        /// </summary>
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
