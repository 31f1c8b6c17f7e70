/*
 * Lets the user pick a search area on a map control and returns it to MapSearchViewModel as WKT. A
 * shape can come from clicked vertices, a GIS file or a region chosen in the view model. Loaded
 * shapes go from WKT through the view model's coordinate lists into LocationCollections, and
 * RenderPolygons draws them. _selectedLocations holds the current shape, and OnSelectPolygon turns
 * it back into WKT and closes the dialog. _isSelectingPoint is set by a mouse press or by starting
 * drawing, and cleared by a drag or by loading a shape. It decides whether a mouse release adds a
 * vertex and whether rendering refits the view.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.Maps.MapControl.WPF;
using GeometryPoint = Peltezo.Naturdata.Domain.Services.GeometryPoint;
using Location = Microsoft.Maps.MapControl.WPF.Location;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for MapSearch.xaml
    /// </summary>
    public partial class MapSearch : UserControl, IPopupDialog
    {
        /// <summary>
        /// Casts DataContext on every access, so the view model must be assigned before any handler
        /// or the Loaded callback runs.
        /// </summary>
        private MapSearchViewModel ViewModel { get { return (MapSearchViewModel) DataContext; } }
        private string _selectShapeWkt;
        /// <summary>
        /// One LocationCollection per polygon ring; hand-drawn vertices always go into the first
        /// one.
        /// </summary>
        private List<LocationCollection> _selectedLocations = new List<LocationCollection>();
        /// <summary>
        /// True while clicks should add vertices; it also stops RenderPolygons from refitting the
        /// view, so the map stays still while points are clicked.
        /// </summary>
        private bool _isSelectingPoint;
        
        public MapSearch()
        {
            InitializeComponent();

            // A missing appSettings key yields null, which is then assigned as the application id.
            var cridential = ConfigurationManager.AppSettings["api:map:cridential"];
            // Reuses the provider declared on the map if it has this type; otherwise a new one is
            // attached.
            var credentialsProvider = msMap.CredentialsProvider as Microsoft.Maps.MapControl.WPF.ApplicationIdCredentialsProvider;
            if (credentialsProvider == null)
            {
               credentialsProvider = new Microsoft.Maps.MapControl.WPF.ApplicationIdCredentialsProvider();
                msMap.CredentialsProvider = credentialsProvider;
            }
            
            credentialsProvider.ApplicationId = cridential;
        }

        public MapSearch(string shapeWkt):this()
        {
            // Deferred to Loaded so ViewModel is read only after the creator could set
            // DataContext; a null or empty shapeWkt leaves the map empty.
            Loaded += (_, __) =>
                          {
                              if (!string.IsNullOrEmpty(shapeWkt))
                              {
                                  _selectShapeWkt = shapeWkt;
                                  var points = ViewModel.GetCoordinates(_selectShapeWkt);
                                  _selectedLocations = ToLocationCollections(points);
                                  RenderPolygons(_selectedLocations,true);
                              }
                          };
        }
        
        
        /// <summary>
        /// Maps X to Longitude and Y to Latitude, one collection per inner list, keeping point
        /// order.
        /// </summary>
        private List<LocationCollection> ToLocationCollections(List<List<GeometryPoint>> coordinates )
        {
           var locationColls = new List<LocationCollection>();
           foreach (var shape in coordinates)
           {
               var locations = new LocationCollection();
               
               shape.ForEach(p=>
                                 {
                                     locations.Add(new Location()
                                                       {Longitude = p.X, Latitude = p.Y});
                                 });
               locationColls.Add(locations);
           }
            
           return locationColls;
        }

        /// <summary>
        /// Reverse of ToLocationCollections that closes each ring by appending its first point, so
        /// A,B,C becomes A,B,C,A. First() throws on an empty collection, so every ring must hold at
        /// least one location.
        /// </summary>
        private List<List<GeometryPoint>> ToCoordinates(List<LocationCollection> locations)
        {
            var geometryPoints = new List<List<GeometryPoint>>();
            foreach (var locationCol in locations)
            {
                var points = 
                    locationCol.Select(loc => new GeometryPoint(){X=loc.Longitude,Y=loc.Latitude}).ToList();
                points.Add(points.First());
                geometryPoints.Add(points);
            }
            return geometryPoints;
        }

        private void RenderPolygons(List<LocationCollection> locations, bool showPin)
        {
            // Clearing first makes each call a full redraw, so old polygons and pins never pile
            // up.
            msMap.Children.Clear();
            foreach (var locationCollection in locations)
            {
                MapPolygon polygon = new MapPolygon();
                polygon.Locations = locationCollection;
                // Same blue for stroke and fill, with alpha 150 and 80 out of 255, so the map
                // shows through the shape.
                polygon.Stroke = new SolidColorBrush(new System.Windows.Media.Color { R = 0, G = 0, B = 255, A = 150 });
                polygon.Fill = new SolidColorBrush(new System.Windows.Media.Color { R = 0, G = 0, B = 255, A = 80 });
                msMap.Children.Add(polygon);
               
            }
            var mapPoints = locations.SelectMany(p => p.ToList()).ToList();
            // The pin goes on the last point of the last ring; with no points, no pin is added and
            // the view is left alone.
            var location = mapPoints.LastOrDefault();
            if (location != null)
            {
                if (showPin)
                {
                    var pushPin = new Microsoft.Maps.MapControl.WPF.Pushpin();
                    pushPin.Location = location;
                    msMap.Children.Add(pushPin);
                }
                if (!_isSelectingPoint)
                {
                    var mapRect = new Microsoft.Maps.MapControl.WPF.LocationRect(mapPoints);
                    msMap.SetView(mapRect);   
                }
               
            }
        }

        #region IPopupDialog Members

        /// <summary>
        /// Taken from the view model, unlike the message popups, which create their own Guid.
        /// </summary>
        public Guid InstanceId
        {
            get { return ViewModel.InstanceId; }
        }

        #endregion

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isSelectingPoint)
                return;
            var point = e.GetPosition(msMap);
            var location = msMap.ViewportPointToLocation(point);

            // New vertices extend the first ring, created if none exists. After clicks at A and B
            // the ring is A,B, and a click at C draws triangle A,B,C with the pin at C.
            var currentLocationCollection = _selectedLocations.FirstOrDefault();
            if (currentLocationCollection == null)
            {
                currentLocationCollection = new LocationCollection();
                _selectedLocations.Add(currentLocationCollection);
            }
            currentLocationCollection.Add(location);
            RenderPolygons(_selectedLocations, true);
        }

        private void OnDrawingStartedClick(object sender, RoutedEventArgs e)
        {
            ViewModel.IsDrawingStarted = true;
            _isSelectingPoint = true;
        }
        
        /// <summary>
        /// Re-arms vertex selection on each press, but only once drawing has started, since a drag
        /// may have cleared the flag.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (!ViewModel.IsDrawingStarted)
                return;
            _isSelectingPoint = true;
        }
        
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moving with the left button held is a pan, so the release that ends it adds no
            // vertex.
            if (e.LeftButton == MouseButtonState.Pressed)
                _isSelectingPoint = false;
        }

        private void OnSelectPolygon(object sender, RoutedEventArgs e)
        {
            // With no rings the result is an empty string; otherwise the WKT is rebuilt from the
            // rings, so a loaded shape is re-encoded through ToCoordinates too.
            if (_selectedLocations.Count > 0)
            {
                var geometryPoints = ToCoordinates(_selectedLocations);
                _selectShapeWkt = ViewModel.ConvertToShapeWkt(geometryPoints);
            }    
            else
                _selectShapeWkt = string.Empty;
            // SelectedLocation is set before SelectAndCloseDialog, so the value is in place when
            // the dialog closes.
            ViewModel.SelectedLocation = _selectShapeWkt;
            ViewModel.SelectAndCloseDialog();
            Logger.Current.InfoFormat("User select shape: {0}", ViewModel.SelectedLocation);
        }

        /// <summary>
        /// Uses invariant culture so decimals use a dot. For example, (10,60),(11,60),(11,61) gives
        /// POLYGON ((10 60,11 60,11 61,10 60)). An empty ring gives an empty string.
        /// </summary>
        private string GetWkt(LocationCollection locations)
        {
            if (locations.Count == 0)
            {
                return string.Empty;
            }
            var wkt = "POLYGON ((";
            foreach (Location location in locations)
            {
                wkt += location.Longitude.ToString(CultureInfo.InvariantCulture) + " " + location.Latitude.ToString(CultureInfo.InvariantCulture) + ",";
            }
            var end = locations.First();
            wkt += end.Longitude.ToString(CultureInfo.InvariantCulture) + " " + end.Latitude.ToString(CultureInfo.InvariantCulture);
            wkt += "))";
            return wkt.Replace(",))", "))");
        }

        private void OnClearPolygon(object sender, RoutedEventArgs e)
        {
            // Resets the map, the rings and the view model together. Drawing is switched off, so
            // clicks are ignored until it is started again.
            msMap.Children.Clear();
            _selectedLocations.Clear();
            _isSelectingPoint = false;
            _selectShapeWkt = null;
            ViewModel.SelectedLocation = "";
            ViewModel.IsDrawingStarted = false;
        }

        private void OnSelectGeometryFileClick(object sender, RoutedEventArgs e)
        {
            // Cleared first so RenderPolygons fits the view to the loaded shape.
            _isSelectingPoint = false;
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = false,
                Filter = "Gis File (gml,tab,mif,mid,shp)|*.gml;*.tab;*.mif;*.mid;*.shp"
            };

            // ShowDialog returns bool?, so only an explicit true counts; cancelling keeps the
            // current shape.
            var result = dlg.ShowDialog();
            // Process open file dialog box results
            if (result == true)
            {
                _selectShapeWkt = ViewModel.GetShapeWkt(dlg.FileName);
                var points = ViewModel.GetCoordinates(_selectShapeWkt);
                _selectedLocations = ToLocationCollections(points);
                RenderPolygons(_selectedLocations,true);

            }
        }

        private void OnAuthoritySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _isSelectingPoint = false;
            var shapeWkt = ViewModel.GetSelectedRegionShapeWkt();
            // An empty region WKT keeps the current shape; otherwise the region replaces it and is
            // drawn without a pin.
            if (string.IsNullOrEmpty(shapeWkt))
                return;
            _selectShapeWkt = shapeWkt;
            var points = ViewModel.GetCoordinates(_selectShapeWkt);
            _selectedLocations = ToLocationCollections(points);
            RenderPolygons(_selectedLocations, false);
        }
    }
}
