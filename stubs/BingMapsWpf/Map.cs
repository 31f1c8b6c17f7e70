// Stand-in for the Bing Maps WPF control (Microsoft.Maps.MapControl.WPF); no map imagery is fetched: the control keeps a Web
// Mercator view (centre and zoom level) and places its polygons and pushpins in it. Own code, only the members the client calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationCollection : ObservableCollection<Location> { }

    public class LocationRect
    {
        public LocationRect(IEnumerable<Location> locations)
        {
            var list = locations.ToList();
            North = list.Max(l => l.Latitude); South = list.Min(l => l.Latitude);
            East = list.Max(l => l.Longitude); West = list.Min(l => l.Longitude);
        }

        public double North { get; private set; }
        public double South { get; private set; }
        public double East { get; private set; }
        public double West { get; private set; }
        public Location Center { get { return new Location((North + South) / 2, (East + West) / 2); } }
    }

    public abstract class CredentialsProvider { }

    public class ApplicationIdCredentialsProvider : CredentialsProvider
    {
        public string ApplicationId { get; set; }
    }

    [ContentProperty("Children")]
    public class Map : Control
    {
        private const double TileSize = 256;
        private readonly MapLayer _rootLayer = new MapLayer();

        public Map()
        {
            Center = new Location(56, 10.5);
            ZoomLevel = 7;
            AddVisualChild(_rootLayer);
            AddLogicalChild(_rootLayer);
        }

        /// <summary>
        /// The stub never reads the credentials, whereas the real control uses them to authenticate
        /// its requests to the Bing Maps services.
        /// </summary>
        public CredentialsProvider CredentialsProvider { get; set; }
        public UIElementCollection Children { get { return _rootLayer.Children; } }
        /// <summary>
        /// Center and ZoomLevel are plain properties here, not the dependency properties of the
        /// real control, so setting either one directly neither rearranges the pushpins nor redraws
        /// the polygons; only SetView invalidates the layout.
        /// </summary>
        public Location Center { get; set; }
        public double ZoomLevel { get; set; }

        /// <summary>Centres on the rectangle at the largest zoom level (1 to 21) at which it fits the viewport.</summary>
        public void SetView(LocationRect rect)
        {
            Center = rect.Center;
            double dx = (rect.East - rect.West) / 360 * TileSize, dy = Math.Abs(MercatorY(rect.South) - MercatorY(rect.North)) * TileSize;
            double width = ActualWidth > 0 ? ActualWidth : 800, height = ActualHeight > 0 ? ActualHeight : 600;
            double zoom = Math.Min(dx > 0 ? Math.Log(width / dx, 2) : 21, dy > 0 ? Math.Log(height / dy, 2) : 21);
            ZoomLevel = Math.Max(1, Math.Min(21, zoom));
            _rootLayer.InvalidateArrange();
            InvalidateVisual();
        }

        public Location ViewportPointToLocation(Point viewportPoint)
        {
            double size = TileSize * Math.Pow(2, ZoomLevel);
            double x = (Center.Longitude + 180) / 360 * size + viewportPoint.X - ActualWidth / 2;
            double y = MercatorY(Center.Latitude) * size + viewportPoint.Y - ActualHeight / 2;
            return new Location(90 - 360 * Math.Atan(Math.Exp((y / size - 0.5) * 2 * Math.PI)) / Math.PI, x / size * 360 - 180);
        }

        public Point LocationToViewportPoint(Location location)
        {
            double size = TileSize * Math.Pow(2, ZoomLevel);
            return new Point((location.Longitude - Center.Longitude) / 360 * size + ActualWidth / 2,
                (MercatorY(location.Latitude) - MercatorY(Center.Latitude)) * size + ActualHeight / 2);
        }

        /// <summary>Web Mercator y of a latitude as a fraction of the world height, 0 at the top.</summary>
        private static double MercatorY(double latitude)
        {
            double sin = Math.Sin(Math.Max(-85.05112878, Math.Min(85.05112878, latitude)) * Math.PI / 180);
            return 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI);
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index) { return _rootLayer; }

        protected override System.Collections.IEnumerator LogicalChildren { get { yield return _rootLayer; } }

        protected override Size MeasureOverride(Size constraint)
        {
            _rootLayer.Measure(constraint);
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width, double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _rootLayer.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
        }
    }

    /// <summary>Places pushpins centred on their location and gives shapes and nested layers the whole map.</summary>
    public class MapLayer : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren) child.Measure(availableSize);
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var map = FindMap(this);
            foreach (UIElement child in InternalChildren)
            {
                var pin = child as Pushpin;
                if (pin != null && pin.Location != null && map != null)
                {
                    var p = map.LocationToViewportPoint(pin.Location);
                    child.Arrange(new Rect(new Point(p.X - child.DesiredSize.Width / 2, p.Y - child.DesiredSize.Height / 2), child.DesiredSize));
                }
                else child.Arrange(new Rect(finalSize));
                child.InvalidateVisual();
            }
            return finalSize;
        }

        internal static Map FindMap(DependencyObject element)
        {
            while (element != null && !(element is Map)) element = VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return (Map)element;
        }
    }

    public class MapPolygon : Shape
    {
        /// <summary>
        /// Locations is a plain property in this stub rather than a dependency property, so
        /// assigning or changing the collection does not redraw the polygon as it does in the real
        /// control.
        /// </summary>
        public LocationCollection Locations { get; set; }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var map = MapLayer.FindMap(this);
                if (map == null || Locations == null || Locations.Count == 0) return Geometry.Empty;
                var points = Locations.Select(map.LocationToViewportPoint).ToList();
                var figure = new PathFigure(points[0], points.Skip(1).Select(p => (PathSegment)new LineSegment(p, true)), true);
                return new PathGeometry(new[] { figure });
            }
        }
    }

    public class Pushpin : ContentControl
    {
        public Pushpin()
        {
            Width = Height = 14;
            Background = Brushes.OrangeRed;
        }

        /// <summary>
        /// Location is a plain property here, so moving a pin takes effect only at the next arrange
        /// of its layer, unlike the real control's dependency property.
        /// </summary>
        public Location Location { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawEllipse(Background, new Pen(Brushes.White, 2), new Point(Width / 2, Height / 2), Width / 2, Height / 2);
        }
    }
}
