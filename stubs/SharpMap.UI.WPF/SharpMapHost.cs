// Stand-in for SharpMap's WPF host, SharpMap.UI.WPF.SharpMapHost: a WindowsFormsHost around the stand-in MapBox, with
// bindable layers, background layer, extent, tools (a custom tool makes Custom the active tool), mouse coordinate, the drawn
// geometry and toggles that finish, undo or cancel the drawing. Own code.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Forms.Integration;
using NetTopologySuite.Geometries;
using SharpMap.Forms;
using SharpMap.Forms.Tools;
using SharpMap.Layers;

namespace SharpMap.UI.WPF
{
    /// <summary>
    /// Hosts a MapBox inside WPF and exposes its state as dependency properties. Every property
    /// made through Register&lt;T&gt; shares one change callback, which pushes the new value into
    /// the MapBox and then repaints it. MapLayers also listens to collection changes and rebuilds
    /// Map.Layers from scratch each time. Mouse moves and finished geometries flow back out through
    /// the two-way CurrentMouseCoordinate and DefinedGeometry properties. Setting a non-null
    /// CustomTool first hands it to the MapBox and then switches ActiveTool to Custom, which runs
    /// the callback a second time.
    /// </summary>
    public class SharpMapHost : WindowsFormsHost
    {
        public static readonly DependencyProperty MapLayersProperty = Register<IEnumerable<ILayer>>("MapLayers");
        public static readonly DependencyProperty BackgroundLayerProperty = Register<ILayer>("BackgroundLayer");
        public static readonly DependencyProperty MapExtentProperty = Register<Envelope>("MapExtent");
        public static readonly DependencyProperty ActiveToolProperty = Register<MapBox.Tools>("ActiveTool");
        public static readonly DependencyProperty CustomToolProperty = Register<MapTool>("CustomTool");
        public static readonly DependencyProperty CurrentMouseCoordinateProperty = DependencyProperty.Register("CurrentMouseCoordinate",
            typeof(Coordinate), typeof(SharpMapHost), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty DefinedGeometryProperty = DependencyProperty.Register("DefinedGeometry",
            typeof(Geometry), typeof(SharpMapHost), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty FinishDrawingProperty = Register<bool>("FinishDrawing");
        public static readonly DependencyProperty UndoDrawingProperty = Register<bool>("UndoDrawing");
        public static readonly DependencyProperty CancelDrawingProperty = Register<bool>("CancelDrawing");

        private readonly MapBox _mapBox = new MapBox();

        public SharpMapHost()
        {
            Child = _mapBox;
            _mapBox.MapMouseMove += (coordinate, e) => CurrentMouseCoordinate = coordinate;
            _mapBox.GeometryDefined += geometry => DefinedGeometry = geometry;
        }

        public IEnumerable<ILayer> MapLayers { get { return (IEnumerable<ILayer>)GetValue(MapLayersProperty); } set { SetValue(MapLayersProperty, value); } }
        public ILayer BackgroundLayer { get { return (ILayer)GetValue(BackgroundLayerProperty); } set { SetValue(BackgroundLayerProperty, value); } }
        public Envelope MapExtent { get { return (Envelope)GetValue(MapExtentProperty); } set { SetValue(MapExtentProperty, value); } }
        public MapBox.Tools ActiveTool { get { return (MapBox.Tools)GetValue(ActiveToolProperty); } set { SetValue(ActiveToolProperty, value); } }
        public MapTool CustomTool { get { return (MapTool)GetValue(CustomToolProperty); } set { SetValue(CustomToolProperty, value); } }
        public Coordinate CurrentMouseCoordinate { get { return (Coordinate)GetValue(CurrentMouseCoordinateProperty); } set { SetValue(CurrentMouseCoordinateProperty, value); } }
        public Geometry DefinedGeometry { get { return (Geometry)GetValue(DefinedGeometryProperty); } set { SetValue(DefinedGeometryProperty, value); } }

        /// <summary>Each change of these toggles finishes, undoes the last vertex of, or cancels the drawing.</summary>
        public bool FinishDrawing { get { return (bool)GetValue(FinishDrawingProperty); } set { SetValue(FinishDrawingProperty, value); } }
        public bool UndoDrawing { get { return (bool)GetValue(UndoDrawingProperty); } set { SetValue(UndoDrawingProperty, value); } }
        public bool CancelDrawing { get { return (bool)GetValue(CancelDrawingProperty); } set { SetValue(CancelDrawingProperty, value); } }

        private static DependencyProperty Register<T>(string name)
        {
            return DependencyProperty.Register(name, typeof(T), typeof(SharpMapHost), new PropertyMetadata(default(T), (d, e) => ((SharpMapHost)d).OnMapPropertyChanged(e)));
        }

        private void OnMapPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == MapLayersProperty)
            {
                if (e.OldValue is INotifyCollectionChanged oldLayers) oldLayers.CollectionChanged -= OnLayersChanged;
                if (e.NewValue is INotifyCollectionChanged newLayers) newLayers.CollectionChanged += OnLayersChanged;
                OnLayersChanged(null, null);
                return;
            }
            if (e.Property == BackgroundLayerProperty)
            {
                _mapBox.Map.BackgroundLayer.Clear();
                if (BackgroundLayer != null) _mapBox.Map.BackgroundLayer.Add(BackgroundLayer);
            }
            else if (e.Property == MapExtentProperty) _mapBox.Map.ZoomToBox(MapExtent);
            else if (e.Property == ActiveToolProperty) _mapBox.ActiveTool = ActiveTool;
            else if (e.Property == CustomToolProperty)
            {
                _mapBox.CustomTool = CustomTool;
                if (CustomTool != null) ActiveTool = MapBox.Tools.Custom;
            }
            else if (e.Property == FinishDrawingProperty) _mapBox.FinishDrawing();
            else if (e.Property == UndoDrawingProperty) _mapBox.UndoDrawing();
            else if (e.Property == CancelDrawingProperty) _mapBox.CancelDrawing();
            _mapBox.Invalidate();
        }

        private void OnLayersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _mapBox.Map.Layers.Clear();
            if (MapLayers != null)
                foreach (var layer in MapLayers) _mapBox.Map.Layers.Add(layer);
            _mapBox.Invalidate();
        }
    }
}
