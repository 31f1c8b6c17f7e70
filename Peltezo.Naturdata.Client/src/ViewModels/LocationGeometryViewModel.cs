/*
 * Backs a map editor for one location's geometry. It keeps SharpMap vector layers in MapLayers:
 * the edited geometry, a user main area, a region loaded from the location service, and a GPS
 * marker. A background layer is chosen from a network-state choice and a layer choice. Commands
 * for drawing, importing GIS files, inserting a selected place or typed coordinates all pass the
 * new WKT through ValidateShape and then out through the updateShapeData callback, and the owner
 * pushes a stored shape back in through SetShapeWkt. The network-state list is first built before
 * a background internet check finishes and is raised again once IsOnlineMode is set. Map extent
 * and geometry colour are saved into user settings on each change, and Dispose unsubscribes from
 * the GPS and download events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Castle.Windsor;
using log4net;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;
using NetTopologySuite;
using NetTopologySuite.Geometries;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using SharpMap;
using SharpMap.Base;
using SharpMap.Converters.WellKnownText;
using SharpMap.CoordinateSystems;
using SharpMap.Data;
using SharpMap.Data.Providers;
using SharpMap.Layers;
using SharpMap.Styles;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Maps;
using Peltezo.Naturdata.Client.Views;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using UserControl = System.Windows.Controls.UserControl;
using Point = NetTopologySuite.Geometries.Point;
using Tools = SharpMap.Forms.MapBox.Tools;

namespace Peltezo.Naturdata.Client.ViewModels
{
    /// <summary>
    /// Holds the map state as bindable properties and commands. Drawn geometry comes back from the
    /// map control through MapDefinedGeometry. The background, the overlays and the zoom limits
    /// follow SelectedNetworkState and SelectedLayer.
    /// </summary>
    public class LocationGeometryViewModel : EditableObject
    {
        private readonly IWindsorContainer _container;
        private readonly IGeometryService _geometryService;
        private readonly ILocationService _locationService;
        /// <summary>
        /// Receives each WKT that passes ValidateShape. UpdateGeometryLayer passes true as the
        /// second argument, and UpdateGeometryLayerWithoutRefresh, used for geometry drawn on the
        /// map, passes false.
        /// </summary>
        private readonly Action<string, bool> _updateShapeData;
        /// <summary>
        /// Used to save the whole _userSettings record whenever the colour or the map extent
        /// changes.
        /// </summary>
        private readonly IUserSettingsRepository _userSettingsRepo;
        /// <summary>
        /// Either the first stored settings record or a new one with a default colour. It is never
        /// replaced after construction, so every save writes this same instance back.
        /// </summary>
        private readonly UserSettings _userSettings;
        /// <summary>
        /// The subscription tokens are kept so that Dispose can unsubscribe the exact handlers
        /// registered in RegisterEventAggregatorSubscription.
        /// </summary>
        private SubscriptionToken _gpsLocationSub;
        private SubscriptionToken _downloadStedSub;


        /// <summary>
        /// Holds one of the four literal display strings that the switch statements and comparisons
        /// in this class match on.
        /// </summary>
        private string _selectedNetworkState;        
        private string _selectedLayer;        
        /// <summary>
        /// Rebuilt on every read of ImageActivitySource. The previous bitmap is frozen and dropped
        /// first.
        /// </summary>
        private BitmapImage _imageActivitySource;
        private string _imageActivityBaseSource;
        private string _imageActivityOrtoSource;
        /// <summary>
        /// Makes sure InitMapControl runs only on the first time IsMapVisible becomes true.
        /// </summary>
        private bool _isMapInitialized;
        private bool _isMapVisible;
        private bool _isPointSupported;
        private bool _isLineSupported;
        private bool _isShapeSupported;
        private ICommand _selectGmlFileCommand;
        private System.Windows.Media.Color _pickerSelectedColor;
        private ICommand _drawPolygonCommand;
        private bool _isDrawingPolygon;
        /// <summary>
        /// These flags carry no meaning in their value. Each request flips the flag, and the
        /// property-change notification is the signal to the view.
        /// </summary>
        private bool _finishDrawingGeometryEvent;
        private bool _cancelDrawingGeometryEvent;
        private ICommand _cancelDrawPolygonCommand;
        private ICommand _finishDrawPolygonCommand;
        private ICommand _drawLineCommand;
        private ICommand _drawPointCommand;
        private ICommand _goToGPSLocationCommand;
        private ICommand _moveToLocationCommand;
        private ILayer _daiOnlineLayer;
        private ILayer _baseOnlineLayer;
        private TileLayer _baseOfflineLayer;
        private ILayer _ortoOnlineLayer;
        private ILayer _ortoOfflineLayer;
        private ILayer _offlineBgLayer;
        private StedStructure _selectedSted;
        private ICommand _insertStedCommand;
        private ICommand _downloadStedCommand;
        /// <summary>
        /// Stays false until IsOnlineMode is first assigned. Until then NetworkStates returns only
        /// the locked entry, or nothing, and AvailableLayers omits "Ingen kort".
        /// </summary>
        private bool _isCheckOnlineDone;
        private bool _isOnlineMode;
        private int _selectedCoordinateSystemId;
        /// <summary>
        /// Nullable so that CanCoordinateSystemInsert and DoCoordinateSystemSted can require both
        /// values to be present.
        /// </summary>
        private double? _x;
        private double? _y;
        private ICommand _insertCoordinateSystemCommand;
        /// <summary>
        /// Read from app settings in the static constructor. That constructor runs before the
        /// instance field initializers for _mapMinZoom and _mapMaxZoom, which copy the online
        /// limits.
        /// </summary>
        private static double OfflineMinZoom;
        private static double OfflineMaxZoom;
        private static double OnlineMinZoom;
        private static double OnlineMaxZoom;


        private Envelope _mapExtent;
        private ILayer _mapBackgroundLayer;
        private double _mapMinZoom = OnlineMinZoom;
        private double _mapMaxZoom = OnlineMaxZoom;
        private double _mapZoom;
        private Coordinate _mapCenter;
        private Tools _mapActiveTool;
        private Coordinate _currentMouseCoordinate;
        /// <summary>
        /// The last shape passed to SetShapeWkt. InitMapControl only schedules a zoom to the
        /// geometry when this is non-empty.
        /// </summary>
        private string _shapeWkt;
        private VectorLayer _userMainAreasLayer;
        private VectorLayer _geometryLayer;
        private VectorLayer _userMunicipalityLayer;
        private VectorLayer _currentGPSLocationLayer;
        private ICommand _undoDrawPolygonCommand;
        private bool _undoDrawingGeometryEvent;
        /// <summary>
        /// Combined with the locked-state check in MapVisibility. DoDownloadSted sets it to false,
        /// and the download-completed event sets it back.
        /// </summary>
        private bool _mapVisibility = true;


        /// <summary>
        /// Layer order is changed at run time: RefreshMap moves the geometry layer to the end, and
        /// ChangeBackgroundLayer moves the municipality layer to the end.
        /// </summary>
        public ObservableCollection<ILayer> MapLayers { get; } = new ObservableCollection<ILayer>();

        /// <summary>
        /// _locationId must be assigned before InitMap, which uses it as the key for the saved
        /// extent. The settings must also be loaded before InitMap, which reads the colour and the
        /// last extent from them.
        /// </summary>
        public LocationGeometryViewModel(IWindsorContainer container, IGeometryService geometryService, ILocationService locationService,IUserSettingsRepository userSettingsRepo, Action<string, bool> updateShapeData, Guid locationId)
        {
            _container = container;
            _geometryService = geometryService;
            _locationService = locationService;
            _userSettingsRepo = userSettingsRepo;
            _updateShapeData = updateShapeData;
            _locationId = locationId;
            
            // Map section
            _selectedCoordinateSystemId = geometryService.GetUICoordinateSystemId();
            // Lists the coordinate systems offered for typed X/Y input. The selected one starts at
            // the service's UI coordinate system id.
            CoordinateSystems = new ObservableCollection<IdText>(geometryService.GetSupportCoordinateSystems());

            // The fallback colour ARGB(100,255,0,0) is stored as the WPF string "#64FF0000".
            // UpdateGeometryColorOnLayer later forces the alpha to 255.
            _userSettings = _userSettingsRepo.GetAll().FirstOrDefault() ?? new UserSettings {
                MapEditorGeometryColor = System.Windows.Media.Color.FromArgb(100,255,0,0).ToString()
            };

            // The subscriptions are registered before InitMap. InitMap separately seeds the GPS
            // marker from GPSLocationUpdatedEvent.Current, so a fix that arrived earlier still
            // shows.
            RegisterEventAggregatorSubscription();            
            InitMap();         
        }




        private void RegisterEventAggregatorSubscription()
        {
            // Resolved from the static IoC container rather than the injected _container. Dispose
            // resolves it the same way to unsubscribe.
            var eventAggregator = IoC.Container.Current.Resolve<IEventAggregator>();
            _gpsLocationSub = eventAggregator.GetEvent<GPSLocationUpdatedEvent>().Subscribe(OnUpdateGPSLocationChanged);
            _downloadStedSub = eventAggregator.GetEvent<DownloadStedCompletedEvent>().Subscribe(UpdateMapVisibility);
        }


        /// <summary>
        /// Builds the four vector layers, all in GeometryService.DefaultCoordinateSystemId. It then
        /// applies the saved colour and restores the saved extent, or a default one.
        /// </summary>
        private void InitMap()
        {
            // Starts empty. Its style is set by UpdateGeometryColorOnLayer below, and its content
            // by SetShapeWkt or the drawing commands.
            _geometryLayer = new VectorLayer(
                "geometry layer", new GeometryProvider(new List<Polygon>()))
                {
                    SRID = GeometryService.DefaultCoordinateSystemId,                  
                };

            // Stays empty until SetUserMainAreasLayers gives it a geometry.
            _userMainAreasLayer = new VectorLayer(
                "user main areas layer", new GeometryProvider(new List<Polygon>()))
                {
                    SRID = GeometryService.DefaultCoordinateSystemId,
                    Style =
                    {
                        Outline = new Pen(Color.Black, 2),
                        EnableOutline = true,
                        Fill = new SolidBrush(Color.Transparent)
                    },
                };


            // The region is loaded once. When it is null or has empty WKT, the municipality layer
            // is created with no geometry.
            var userMainArea = _locationService.GetRegionByUserAuthorityId();
            List<Geometry> userMainAreaGeometry = new List<Geometry>();
            if (userMainArea != null && !string.IsNullOrEmpty(userMainArea.ShapeWkt))
            {
                userMainAreaGeometry.Add(GeometryFromWKT.Parse(userMainArea.ShapeWkt));                    
            }

            _userMunicipalityLayer = new VectorLayer(
                "UserLayer",
                new GeometryProvider(userMainAreaGeometry))
                {
                    SRID = GeometryService.DefaultCoordinateSystemId,
                    Style =
                    {
                        Outline = new Pen(Color.Black, 2),
                        EnableOutline = true,
                        Fill = new SolidBrush(Color.Transparent)
                    }
                };

            // Seeded with the last known GPS position, if there is one. Later positions arrive
            // through OnUpdateGPSLocationChanged.
            List<Geometry> gpsIconGeometry = new List<Geometry>();
            if (GPSLocationUpdatedEvent.Current != null)
            {
                gpsIconGeometry.Add(new Point(GPSLocationUpdatedEvent.Current));                    
            }

            _currentGPSLocationLayer = new VectorLayer(
                "GPSLayer",
                new GeometryProvider(gpsIconGeometry))
                {
                    SRID = GeometryService.DefaultCoordinateSystemId,
                    Style = new VectorStyle()
                    {
                    }
                };


            // The geometry layer starts first in the list but is moved to the end on the first
            // RefreshMap.
            MapLayers.Add(_geometryLayer);
            MapLayers.Add(_userMainAreasLayer);
            MapLayers.Add(_userMunicipalityLayer);
            MapLayers.Add(_currentGPSLocationLayer);

            // Init picker color
            var userColor = System.Windows.Media.ColorConverter.ConvertFromString(_userSettings.MapEditorGeometryColor);
            // ConvertFromString returns object, so the result is cast. When it yields null, the
            // picker keeps the default value of the Color struct.
            if (userColor != null)
            {
                _pickerSelectedColor = (System.Windows.Media.Color)userColor;
            }
            // The style must exist before anything is drawn. This call also triggers the first
            // RefreshMap, because SelectedNetworkState is still null at this point.
            UpdateGeometryColorOnLayer();

            // The extent is stored as "minX_maxX_minY_maxY" by SaveLastExtentToUserSettings and
            // parsed here with the current culture. For example, "1000_2000_3000_4000" gives
            // Envelope(1000, 2000, 3000, 4000). Assigning MapExtent also writes the value straight
            // back to the settings.
            if (_userSettings.MapEditorLastWorkingLocations.TryGetValue(_locationId, out string lastWorkingExtent))
            {
                string[] coors = lastWorkingExtent.Split(new char[] { '_' });
                MapExtent = new Envelope(double.Parse(coors[0]), double.Parse(coors[1]), double.Parse(coors[2]), double.Parse(coors[3]));                
            }
            else
            {
                MapExtent = MapFactory.DKBBox;
            }
        }

        /// <summary>
        /// The key into MapEditorLastWorkingLocations. Each location keeps its own last extent.
        /// </summary>
        private Guid _locationId { get; }

        /// <summary>
        /// Builds the network-state choices. The first read, before the online check, offers "Låst
        /// kort" only when an orthophoto image exists and the status is not Draft, selects it,
        /// starts the check, and returns. Later reads add both online entries only when online, and
        /// always add "Offline kortvisning". For example, online with no images gives ["Online
        /// kortvisning", "Online beskyttede naturtyper", "Offline kortvisning"].
        /// </summary>
        public List<string> NetworkStates
        {
            get
            {
                var networks = new List<string>();
                if (!string.IsNullOrEmpty(ImageActivityOrtoSource) && ActivityStatusCode != (int)ActivityStatus.Draft)
                {
                    networks.Add("Låst kort");
                }

                if (!_isCheckOnlineDone)
                {
                    if (networks.Any())
                    {
                        SelectedNetworkState = networks.First();
                    }
                    // The task assigns IsOnlineMode, whose setter marks the check done and raises
                    // NetworkStates, so bindings read this getter again and get the full list.
                    // Each read made before that point starts another check.
                    Task.Factory.StartNew(() => IsOnlineMode = InternetHelper.HasInternetConnection());
                    return networks;
                }

                if (IsOnlineMode)
                {
                    networks.Add("Online kortvisning");
                    networks.Add("Online beskyttede naturtyper");
                }
                networks.Add("Offline kortvisning");

                // Applies when the current choice is not offered, for example when it is still
                // null after the check. The first entry is then selected from a background task.
                if (!networks.Contains(SelectedNetworkState))
                {
                    Task.Factory.StartNew(() => SelectedNetworkState = networks.First());
                }
                
                return networks;
            }                      
        }

        /// <summary>
        /// Each assignment runs the matching mode method, which sets the zoom limits and the
        /// enabled layer flags. Raising AvailableLayers afterwards makes bindings rebuild the layer
        /// list, and that may set SelectedLayer and so change the background. An unknown or null
        /// value skips the switch but still raises the three notifications.
        /// </summary>
        public string SelectedNetworkState
        {
            get { return _selectedNetworkState; }
            set
            {
                _selectedNetworkState = value;
                RaisePropertyChanged(() => SelectedNetworkState);
                switch (SelectedNetworkState)
                {
                    case "Låst kort": ChangeToLocalMode(); break;
                    case "Online kortvisning": ChangeToOnlineMode();break;                        
                    case "Online beskyttede naturtyper": ChangeToDAIMode(); break;
                    case "Offline kortvisning": ChangeToOfflineMode(); break;
                }
                RaisePropertyChanged(() => AvailableLayers);
                RaisePropertyChanged(() => MapImageVisibility);
                RaisePropertyChanged(() => MapVisibility);
            }            
        }
        
        /// <summary>
        /// Lists the background choices allowed by the flags the mode methods set. "Ingen kort" is
        /// added only when the map is not locked, the status is Draft or Reopened, and the online
        /// check is done. Reading the list also fixes the selection: when SelectedLayer is not in
        /// it, the first entry is set later on the dispatcher; otherwise the same value is assigned
        /// again, which reruns ChangeBackgroundLayer. An empty list leaves the selection as it is.
        /// </summary>
        public List<string> AvailableLayers
        {
            get
            {
                var layers = new List<string>();

                if (IsLayerBaseEnabled)
                {
                    layers.Add("Basiskort");
                }

                if (IsLayerOrtoEnabled) {
                    layers.Add("Ortokort");
                }

                if (SelectedNetworkState != "Låst kort")
                {
                    if (ActivityStatusCode == (int)ActivityStatus.Draft
                        || ActivityStatusCode == (int)ActivityStatus.Reopened)
                    {
                        if (_isCheckOnlineDone)
                        {
                            layers.Add("Ingen kort");
                        }
                    }
                } 

                if (layers.Any())
                {
                    if (!layers.Contains(SelectedLayer))
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => SelectedLayer = layers.FirstOrDefault()));
                    }
                    else
                    {
                        SelectedLayer = _selectedLayer;
                    }
                }

                return layers;
            }
        }

        /// <summary>
        /// The setter has no equality check, so every assignment, including a repeat of the same
        /// value, rebuilds the background through ChangeBackgroundLayer.
        /// </summary>
        public string SelectedLayer
        {
            get { return _selectedLayer; }
            set
            {
                _selectedLayer = value;
                RaisePropertyChanged(()=> SelectedLayer);
                RaisePropertyChanged(()=> IsDrawingEditable);
                ChangeBackgroundLayer();
            }
        }

        /// <summary>
        /// When the current zoom is below the new minimum, the zoom jumps to the maximum rather
        /// than the minimum. For example, with OnlineMinZoom 100 and MapZoom 50, MapZoom becomes
        /// OnlineMaxZoom.
        /// </summary>
        private void ChangeToOnlineMode()
        {
            MapMinZoom = OnlineMinZoom;
            MapMaxZoom = OnlineMaxZoom;
            if (MapZoom < MapMinZoom)
            {
                MapZoom = OnlineMaxZoom;
            }

            IsLayerBaseEnabled = true;
            IsLayerOrtoEnabled = true;
        }

        /// <summary>
        /// Same as the online mode but with the offline zoom limits. Both background kinds stay
        /// enabled, and ChangeBackgroundLayer picks the offline tile layers for this state.
        /// </summary>
        private void ChangeToOfflineMode()
        {
            MapMinZoom = OfflineMinZoom;
            MapMaxZoom = OfflineMaxZoom;
            if (MapZoom < MapMinZoom)
            {
                MapZoom = OfflineMaxZoom;
            }

            IsLayerOrtoEnabled = true;
            IsLayerBaseEnabled = true;
        }

        /// <summary>
        /// Uses the same limits and flags as the online mode. The extra overlay for this state is
        /// added in ChangeBackgroundLayer.
        /// </summary>
        private void ChangeToDAIMode()
        {
            MapMinZoom = OnlineMinZoom;
            MapMaxZoom = OnlineMaxZoom;
            if (MapZoom < MapMinZoom)
            {
                MapZoom = OnlineMaxZoom;
            }

            IsLayerOrtoEnabled = true;
            IsLayerBaseEnabled = true;
        }

        /// <summary>
        /// A background is enabled only when its activity image file was found. This makes
        /// AvailableLayers offer "Basiskort" and "Ortokort" only where an image exists.
        /// </summary>
        private void ChangeToLocalMode()
        {
            MapMinZoom = OfflineMinZoom;
            MapMaxZoom = OfflineMaxZoom;
            if (MapZoom < MapMinZoom)
            {
                MapZoom = OfflineMaxZoom;
            }

            IsLayerOrtoEnabled = !string.IsNullOrEmpty(ImageActivityOrtoSource);
            IsLayerBaseEnabled = !string.IsNullOrEmpty(ImageActivityBaseSource);
        }

        /// <summary>
        /// In the locked state the map itself is not changed; only the static image is re-raised.
        /// Otherwise the background is chosen, the DAI overlay is removed and then re-added only
        /// for "Online beskyttede naturtyper", and the municipality layer is moved to the end of
        /// MapLayers.
        /// </summary>
        private void ChangeBackgroundLayer()
        {
            if (SelectedNetworkState == "Låst kort")
            {
                RaisePropertyChanged(() => ImageActivitySource);
                RefreshMap();
                return;
            }

            switch (SelectedLayer)
            {
                case "Basiskort": 
                    MapBackgroundLayer = SelectedNetworkState == "Offline kortvisning" ? BaseOfflineLayer : BaseOnlineLayer;
                    break;
                case "Ortokort": MapBackgroundLayer = SelectedNetworkState == "Offline kortvisning" ? OrtoOfflineLayer : OrtoOnlineLayer;
                    break;
                // Covers "Ingen kort" and a null selection. Both show the offline background
                // layer.
                default: MapBackgroundLayer = OfflineBgLayer;
                    break;
            }
            if (MapLayers.Contains(_daiOnlineLayer))
            {
                MapLayers.Remove(_daiOnlineLayer);
            }
            if (SelectedNetworkState == "Online beskyttede naturtyper")
            {
                MapLayers.Add(DAIOnlineLayer);
            }
            if (MapLayers.Contains(_userMunicipalityLayer))
            {
                MapLayers.Remove(_userMunicipalityLayer);
            }
            MapLayers.Add(_userMunicipalityLayer);
            RefreshMap();
        }





        /// <summary>
        /// Chooses the base image for "Basiskort" and the orthophoto for anything else.
        /// File.ReadAllBytes closes the file before the bitmap decodes from the memory copy, so the
        /// bitmap does not hold the file open. When the file is missing or the path is null, the
        /// current field is returned. The block above sets that field to null whenever the old
        /// bitmap could be frozen.
        /// </summary>
        public BitmapImage ImageActivitySource
        {
            get
            {
                if(_imageActivitySource != null && _imageActivitySource.CanFreeze)
                {
                    _imageActivitySource.Freeze();                    
                    _imageActivitySource = null;
                }

                var path = SelectedLayer == "Basiskort" ? ImageActivityBaseSource : ImageActivityOrtoSource;
                if (!File.Exists(path))
                {
                    return _imageActivitySource;
                }

                var memoryStream = new MemoryStream();
                var binary = File.ReadAllBytes(path);
                memoryStream.Write(binary, 0, binary.Length);
                memoryStream.Position = 0;

                _imageActivitySource = new BitmapImage();
                _imageActivitySource.BeginInit();
                _imageActivitySource.StreamSource = memoryStream;
                _imageActivitySource.EndInit();

                return _imageActivitySource;
            }
        }

        /// <summary>
        /// Resolved from "{FromActivityIdentifier}_s.png" in the activity images folder; for
        /// example, identifier 42 gives "42_s.png". The path is cached only once the file is found.
        /// While the identifier is 0 or less, or the file is missing, the getter returns null and
        /// checks again on the next read.
        /// </summary>
        public string ImageActivityBaseSource
        {
            get
            {
                if (string.IsNullOrEmpty(_imageActivityBaseSource) && FromActivityIdentifier > 0)
                {
                    string baseImagePath = Path.Combine(AppConfigManager.Instance.ActivityImagesFolderPath,
                        $"{FromActivityIdentifier}_s.png");
                    if (File.Exists(baseImagePath))
                    {
                        _imageActivityBaseSource = baseImagePath;
                    }                    
                }

                return _imageActivityBaseSource;
            }
        }

        /// <summary>
        /// Same lookup as the base image but with the "_o.png" suffix, for example "42_o.png".
        /// </summary>
        public string ImageActivityOrtoSource
        {
            get
            {
                if (string.IsNullOrEmpty(_imageActivityOrtoSource) && FromActivityIdentifier > 0)
                {
                    string orthoImagePath = Path.Combine(AppConfigManager.Instance.ActivityImagesFolderPath, $"{FromActivityIdentifier}_o.png");
                    if (File.Exists(orthoImagePath))
                    {
                        _imageActivityOrtoSource = orthoImagePath;
                    }
                }

                return _imageActivityOrtoSource;
            }
        }

        /// <summary>
        /// Any error while deleting is swallowed. The cached path fields are not cleared, so the
        /// source properties still return the old paths after deletion.
        /// </summary>
        public void DeleteImageFiles()
        {
            string imageBaseFile = ImageActivityBaseSource;
            if (File.Exists(imageBaseFile))
            {
                try { File.Delete(imageBaseFile); } catch { }
            }

            imageBaseFile = ImageActivityOrtoSource;
            if (File.Exists(imageBaseFile))
            {
                try { File.Delete(imageBaseFile); } catch { }
            }
        }

        /// <summary>
        /// Runs once per process, before any instance is created. double.Parse uses the current
        /// culture, and a missing app setting makes it throw, which fails type initialization. The
        /// constructor also installs the process-wide SharpMap coordinate-system services and NTS
        /// geometry services.
        /// </summary>
        static LocationGeometryViewModel()
        {
            OfflineMinZoom = double.Parse(ConfigurationManager.AppSettings["OfflineMinZoom"]);
            OfflineMaxZoom = double.Parse(ConfigurationManager.AppSettings["OfflineMaxZoom"]);
            OnlineMinZoom = double.Parse(ConfigurationManager.AppSettings["OnlineMinZoom"]);
            OnlineMaxZoom = double.Parse(ConfigurationManager.AppSettings["OnlineMaxZoom"]);

            var coordinateSystemServices = new CoordinateSystemServices(
                new CoordinateSystemFactory(),
                new CoordinateTransformationFactory(),
                SpatialReference.GetAllReferenceSystems());
            Session.Instance.SetCoordinateSystemServices(coordinateSystemServices);
            NtsGeometryServices.Instance = new NtsGeometryServices();
        }

        /// <summary>
        /// Raises no change notification. The first time the value becomes true, it triggers
        /// InitMapControl once.
        /// </summary>
        public bool IsMapVisible
        {
            get { return _isMapVisible; }
            set
            {
                _isMapVisible = value;
                if (_isMapVisible && !_isMapInitialized)
                {
                    _isMapInitialized = true;
                    InitMapControl();
                }
            }
        }

        /// <summary>
        /// Lists the supported geometry types in the order polygon, line, point. An empty list
        /// means no type is allowed, and ValidateShape then rejects every shape.
        /// </summary>
        public List<int> FilteredGeomTypes
        {
            get
            {
                List<int> result = new List<int>();

                if (IsShapeSupported)
                {
                    result.Add((int) GeomType.POLYGON);
                }
                if (IsLineSupported)
                {
                    result.Add((int)GeomType.LINE);
                }
                if (IsPointSupported)
                {
                    result.Add((int)GeomType.POINT);
                }

                return result;
            }
        }

        /// <summary>
        /// This setter and the other support flags return early when the value is unchanged.
        /// Otherwise they raise FilteredGeomTypes, because that list is derived from the flags.
        /// </summary>
        public bool IsPointSupported
        {
            get { return _isPointSupported; }
            set
            {
                if (value == _isPointSupported)
                {
                    return;
                }

                _isPointSupported = value;
                RaisePropertyChanged(() => IsPointSupported);
                RaisePropertyChanged(() => FilteredGeomTypes);
            }
        }

        public bool IsLineSupported
        {
            get { return _isLineSupported; }
            set
            {
                if (value == _isLineSupported)
                {
                    return;
                }

                _isLineSupported = value;
                RaisePropertyChanged(() => IsLineSupported);
                RaisePropertyChanged(() => FilteredGeomTypes);
            }
        }

        /// <summary>
        /// Hidden while a polygon is being drawn, so only the finish, cancel and undo actions are
        /// offered then.
        /// </summary>
        public bool IsDrawPolygonButtonVisible
        {
            get { return IsShapeSupported && !IsDrawingPolygon; }
        }

        /// <summary>
        /// Drawing is allowed only when editing is enabled and a real map background ("Basiskort"
        /// or "Ortokort") is selected. "Ingen kort" and the locked image do not allow it.
        /// </summary>
        public bool IsDrawingEditable
        {
            get { return IsEditable && (SelectedLayer == "Basiskort" || SelectedLayer == "Ortokort"); }
        }

        public bool IsShapeSupported
        {
            get { return _isShapeSupported; }
            set
            {
                if (value == _isShapeSupported)
                {
                    return;
                }

                _isShapeSupported = value;
                RaisePropertyChanged(() => IsShapeSupported);
                RaisePropertyChanged(() => IsDrawPolygonButtonVisible);
                RaisePropertyChanged(() => FilteredGeomTypes);
            }
        }

        /// <summary>
        /// Used to build the activity image file names. Only values greater than 0 trigger a
        /// lookup.
        /// </summary>
        public int FromActivityIdentifier { get; set; }

        /// <summary>
        /// Compared against ActivityStatus values. Draft hides the locked entry in NetworkStates,
        /// and Draft or Reopened allows "Ingen kort" in AvailableLayers.
        /// </summary>
        public int ActivityStatusCode { get; set; }

        public ICommand SelectGmlFileCommand
        {
            get
            {
                return _selectGmlFileCommand
                    ?? (_selectGmlFileCommand = new DelegateCommand(DoSelectGmlFile));
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment restyles the layer and saves the
        /// settings. The order matters: the style is updated before the colour string is saved and
        /// before the change is raised.
        /// </summary>
        public System.Windows.Media.Color PickerSelectedColor
        {
            get { return _pickerSelectedColor; }
            set
            {
                _pickerSelectedColor = value;
                UpdateGeometryColorOnLayer();
                SaveGeometryColorCommand();
                RaisePropertyChanged(() => PickerSelectedColor);

            }
        }

        /// <summary>
        /// Stores the colour as WPF's "#AARRGGBB" text, for example "#64FF0000". The whole settings
        /// record is then saved.
        /// </summary>
        private void SaveGeometryColorCommand()
        {
            _userSettings.MapEditorGeometryColor = PickerSelectedColor.ToString();
            _userSettingsRepo.Save(new List<UserSettings> { _userSettings });
        }


        /// <summary>
        /// Accepts a single file. The geometry service converts it to WKT, which then goes through
        /// the same validation and callback as the other inserts. A cancelled dialog changes
        /// nothing.
        /// </summary>
        private void DoSelectGmlFile()
        {
            var ofd = new OpenFileDialog
            {
                Multiselect = false,
                Filter = "Gis File (gml,tab,mif,mid,shp)|*.gml;*.tab;*.mif;*.mid;*.shp"
            };


            if (ofd.ShowDialog() == true)
            {                
                string wkt = _geometryService.ConvertToWktFromGisFile(ofd.FileName);
                UpdateGeometryLayer(wkt);
            }
        }

        /// <summary>
        /// Returns false whenever the locked image is shown, whatever the stored flag says. The
        /// setter raises only MapVisibility, while changes to the network state are raised by
        /// SelectedNetworkState.
        /// </summary>
        public bool MapVisibility
        {
            get { return _mapVisibility && SelectedNetworkState != "Låst kort"; }
            set
            {
                _mapVisibility = value;
                RaisePropertyChanged(() => MapVisibility);
            }
        }

        /// <summary>
        /// True exactly when the map is hidden for the locked state, so either the image or the map
        /// is visible but not both.
        /// </summary>
        public bool MapImageVisibility => SelectedNetworkState == "Låst kort";

        public ICommand DrawPolygonCommand
        {
            get
            {
                return _drawPolygonCommand
                    ?? (_drawPolygonCommand = new DelegateCommand(DoDrawPolygonCommand));
            }
        }

        /// <summary>
        /// Clears only the displayed geometry, not the stored shape, before switching tools. The
        /// drawn result comes back through the MapDefinedGeometry setter.
        /// </summary>
        private void DoDrawPolygonCommand()
        {
            RemoveGeometryOnLayer();

            MapActiveTool = Tools.DrawPolygon;
            IsDrawingPolygon = true;
        }

        public bool IsDrawingPolygon
        {
            get { return _isDrawingPolygon; }
            set
            {
                _isDrawingPolygon = value;
                RaisePropertyChanged(() => IsDrawingPolygon);
                RaisePropertyChanged(() => IsDrawPolygonButtonVisible);
            }
        }

        /// <summary>
        /// Flipped by RaiseFinishDrawingGeometryMessageEvent. The view reacts to the change rather
        /// than to the value.
        /// </summary>
        public bool FinishDrawingGeometryEvent
        {
            get { return _finishDrawingGeometryEvent; }
            set
            {
                _finishDrawingGeometryEvent = value;
                RaisePropertyChanged(() => FinishDrawingGeometryEvent);
            }

        }

        /// <summary>
        /// Flipping the flag, instead of setting it to true, guarantees that every request changes
        /// the value and so raises a notification.
        /// </summary>
        private void RaiseFinishDrawingGeometryMessageEvent()
        {
            FinishDrawingGeometryEvent = !FinishDrawingGeometryEvent;
        }

        public bool CancelDrawingGeometryEvent
        {
            get { return _cancelDrawingGeometryEvent; }
            set
            {
                _cancelDrawingGeometryEvent = value;
                RaisePropertyChanged(() => CancelDrawingGeometryEvent);
            }

        }

        private void RaiseCancelDrawingGeometryMessageEvent()
        {
            CancelDrawingGeometryEvent = !CancelDrawingGeometryEvent;
        }

        public ICommand CancelDrawPolygonCommand
        {
            get
            {
                return _cancelDrawPolygonCommand
                    ?? (_cancelDrawPolygonCommand = new DelegateCommand(DoCancelDrawPolygonCommand));
            }
        }

        /// <summary>
        /// Only signals the view. Leaving polygon mode happens when the map control reports back
        /// through MapDefinedGeometry.
        /// </summary>
        private void DoCancelDrawPolygonCommand()
        {
            RaiseCancelDrawingGeometryMessageEvent();
        }

        public ICommand FinishDrawPolygonCommand
        {
            get
            {
                return _finishDrawPolygonCommand
                    ?? (_finishDrawPolygonCommand = new DelegateCommand(DoFinishDrawPolygonCommand));
            }
        }

        /// <summary>
        /// Only signals the view to complete the polygon. The result arrives through
        /// MapDefinedGeometry.
        /// </summary>
        private void DoFinishDrawPolygonCommand()
        {
            RaiseFinishDrawingGeometryMessageEvent();
        }

        public ICommand DrawLineCommand
        {
            get
            {
                return _drawLineCommand
                    ?? (_drawLineCommand = new DelegateCommand(DoDrawLineCommand));
            }
        }

        /// <summary>
        /// Unlike the polygon command, this does not set IsDrawingPolygon, so the polygon-specific
        /// buttons are not shown.
        /// </summary>
        private void DoDrawLineCommand()
        {
            RemoveGeometryOnLayer();

            MapActiveTool = Tools.DrawLine;
        }

        public ICommand DrawPointCommand
        {
            get
            {
                return _drawPointCommand
                    ?? (_drawPointCommand = new DelegateCommand(DoDrawPointCommand));
            }
        }

        private void DoDrawPointCommand()
        {
            RemoveGeometryOnLayer();

            MapActiveTool = Tools.DrawPoint;
        }

        public ICommand GoToGPSLocationCommand
        {
            get
            {
                return _goToGPSLocationCommand
                    ?? (_goToGPSLocationCommand = new DelegateCommand(DoGoToGPSLocationCommand));
            }
        }

        public ICommand MoveToLocationCommand
        {
            get
            {
                return _moveToLocationCommand
                    ?? (_moveToLocationCommand = new DelegateCommand<System.Windows.Window>(DoMoveToLocationCommand));
            }
        }

        /// <summary>
        /// Opens a modal picker owned by the given window. The extent moves only when the dialog
        /// returns true, and MapExtent then saves it to the settings.
        /// </summary>
        private void DoMoveToLocationCommand(System.Windows.Window window)
        {
            var vm = _container.Resolve<PickLocationViewModel>();
            var view = new PickLocationView(window) { DataContext = vm, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            var res = view.ShowDialog();
            if (res == true)
            {
                MapExtent = vm.PickedEnvelope;
            }
        }

        /// <summary>
        /// Replaces the marker with the new position. The map is refreshed only when the point lies
        /// inside the current extent. It returns early when the layer's data source is not a
        /// GeometryProvider.
        /// </summary>
        private void OnUpdateGPSLocationChanged(Coordinate locationCoordinate)
        {
            var geometryProvider = _currentGPSLocationLayer.DataSource as GeometryProvider;

            var geometryCollections = geometryProvider?.Geometries;
            if (geometryCollections == null)
            {
                return;
            }

            geometryCollections.Clear();
            geometryCollections.Add(new Point(locationCoordinate));
            if (MapExtent.Contains(locationCoordinate))
            {
                RefreshMap();
            }            
        }

        /// <summary>
        /// This layer and the other background layers below are created by MapFactory on first use
        /// and then reused.
        /// </summary>
        private ILayer DAIOnlineLayer
        {
            get
            {
                return _daiOnlineLayer
                       ?? (_daiOnlineLayer = MapFactory.GetLayer(MapLayerType.DAIOnline));
            }
        }

        private ILayer BaseOnlineLayer
        {
            get
            {
                return _baseOnlineLayer
                       ?? (_baseOnlineLayer = MapFactory.GetLayer(MapLayerType.BaseOnline));
            }
        }

        private TileLayer BaseOfflineLayer
        {
            get
            {
                return _baseOfflineLayer
                       ?? (_baseOfflineLayer = MapFactory.GetOfflineTileLayer(MapLayerType.BaseOffline, GeometryService.DefaultCoordinateSystemId));
            }
        }

        private ILayer OrtoOnlineLayer
        {
            get
            {
                return _ortoOnlineLayer
                       ?? (_ortoOnlineLayer = MapFactory.GetLayer(MapLayerType.OrtoOnline));
            }
        }

        private ILayer OrtoOfflineLayer
        {
            get
            {
                return _ortoOfflineLayer
                       ?? (_ortoOfflineLayer = MapFactory.GetOfflineTileLayer(MapLayerType.OrtoOffline, GeometryService.DefaultCoordinateSystemId));
            }
        }

        private ILayer OfflineBgLayer
        {
            get
            {
                return _offlineBgLayer
                    ?? (_offlineBgLayer = MapFactory.GetOfflineBgLayer());
            }
        }

        /// <summary>
        /// Centres the map on the marker. It does nothing when no GPS position has been received
        /// yet.
        /// </summary>
        private void DoGoToGPSLocationCommand()
        {
            var geoPoint = ((GeometryProvider)_currentGPSLocationLayer.DataSource).Geometries.FirstOrDefault();
            if (geoPoint == null)
            {
                return;
            }
            MapCenter = ((Point)geoPoint).Coordinate;
        }

        /// <summary>
        /// These are plain auto-properties with no notification. The mode methods set them, and
        /// AvailableLayers reads them.
        /// </summary>
        public bool IsLayerOrtoEnabled { get; set; }

        public bool IsLayerBaseEnabled { get; set; }

        public StedStructure SelectedSted
        {
            get => _selectedSted;
            set
            {
                if (value == _selectedSted)
                {
                    return;
                }

                _selectedSted = value;
                RaisePropertyChanged(() => SelectedSted);
                RaisePropertyChanged(() => CanStedInsert);
            }
        }

        public bool CanStedInsert => _selectedSted != null;

        public ICommand InsertStedCommand
        {
            get
            {
                return _insertStedCommand
                       ?? (_insertStedCommand = new DelegateCommand(DoInsertSted));
            }
        }

        /// <summary>
        /// Sends the selected place's WKT through validation and the callback. On success, the
        /// selection and the typed coordinates are cleared.
        /// </summary>
        private void DoInsertSted()
        {
            if (_selectedSted == null)
            {
                return;
            }
            string wkt = _selectedSted.ShapeWkt;
            UpdateGeometryLayer(wkt);
        }

        public ICommand DownloadStedCommand
        {
            get
            {
                return _downloadStedCommand
                       ?? (_downloadStedCommand = new DelegateCommand(DoDownloadSted));
            }
        }

        /// <summary>
        /// Any assignment, true or false, marks the online check as done. It then raises
        /// NetworkStates so the list is rebuilt with the online entries or without them.
        /// </summary>
        public bool IsOnlineMode
        {
            get => _isOnlineMode;
            set
            {
                _isOnlineMode = value;
                _isCheckOnlineDone = true;
                RaisePropertyChanged(()=> NetworkStates);
            }
        }

        /// <summary>
        /// Does nothing without an internet connection. Otherwise it hides the map while the
        /// download page is shown. The DownloadStedCompletedEvent handler restores visibility from
        /// the event's value.
        /// </summary>
        protected void DoDownloadSted()
        {
            if (!InternetHelper.HasInternetConnection()) { return; }

            MapVisibility = false;

            var downloadStedViewModel = IoC.Container.Current.Resolve<DownloadStedViewModel>();

            var downloadStedPage = new DownloadSted() {DataContext = downloadStedViewModel};
            AppWindowHelper.AddControlToCurrentActiveContentGrid(downloadStedPage);
        }

        /// <summary>
        /// The event's value becomes the map visibility directly, so a false result keeps the map
        /// hidden.
        /// </summary>
        private void UpdateMapVisibility(bool stedDownloadCompleted)
        {
            MapVisibility = stedDownloadCompleted;
        }

        /// <summary>
        /// The system that typed X/Y values are given in. DoCoordinateSystemSted transforms from it
        /// into the default system.
        /// </summary>
        public int SelectedCoordinateSystemId
        {
            get => _selectedCoordinateSystemId;
            set
            {
                if (value == _selectedCoordinateSystemId)
                {
                    return;
                }

                _selectedCoordinateSystemId = value;
                RaisePropertyChanged(() => SelectedCoordinateSystemId);
            }
        }

        public ObservableCollection<IdText> CoordinateSystems { get; private set; }        

        public double? X
        {
            get => _x;
            set
            {
                if (value == _x)
                {
                    return;
                }

                _x = value;
                RaisePropertyChanged(() => X);
                RaisePropertyChanged(() => CanCoordinateSystemInsert);
            }
        }

        public double? Y
        {
            get => _y;
            set
            {
                if (value == _y)
                {
                    return;
                }

                _y = value;
                RaisePropertyChanged(() => Y);
                RaisePropertyChanged(() => CanCoordinateSystemInsert);
            }
        }

        /// <summary>
        /// Enables the insert only when both coordinates are present. Each setter raises this
        /// property when its value changes.
        /// </summary>
        public bool CanCoordinateSystemInsert => _x.HasValue && _y.HasValue;

        public ICommand InsertCoordinateSystemCommand
        {
            get
            {
                return _insertCoordinateSystemCommand
                       ?? (_insertCoordinateSystemCommand = new DelegateCommand(DoCoordinateSystemSted));
            }
        }

        /// <summary>
        /// Builds the WKT with the invariant culture so the decimal separator is always a dot. For
        /// example, X=512345.5 and Y=6234567.25 give "POINT (512345.5 6234567.25) ". The point is
        /// then transformed from the selected coordinate system to the default one.
        /// </summary>
        private void DoCoordinateSystemSted()
        {
            if (!_x.HasValue || !_y.HasValue)
            {
                return;
            }
            string wkt = $"POINT ({_x.Value.ToString(CultureInfo.InvariantCulture)} {_y.Value.ToString(CultureInfo.InvariantCulture)}) ";
            wkt = _geometryService.TransformCoordinateSystem(wkt, _selectedCoordinateSystemId,_geometryService.GetDefaultCoordinateSystemId());
            UpdateGeometryLayer(wkt);
        }

        /// <summary>
        /// Every real change is saved to the user settings, including the assignments made during
        /// InitMap and by UpdateGeometryExtent.
        /// </summary>
        public Envelope MapExtent
        {
            get { return _mapExtent; }
            set
            {
                if (Equals(value, _mapExtent))
                {
                    return;
                }

                _mapExtent = value;
                SaveLastExtentToUserSettings(_mapExtent);
                RaisePropertyChanged(() => MapExtent);                
            }
        }

        /// <summary>
        /// The extent is written with the current culture, matching the current-culture parse in
        /// InitMap. For example, Envelope(1000, 2000, 3000, 4000) is stored as
        /// "1000_2000_3000_4000" under this location's id.
        /// </summary>
        private void SaveLastExtentToUserSettings(Envelope mapExtent)
        {
            if (Math.Abs(mapExtent.MinX) < double.Epsilon && Math.Abs(mapExtent.MaxX) < double.Epsilon)
            {
                return; // Not a valid window
            }

            var stringExtent = string.Format($"{mapExtent.MinX}_{mapExtent.MaxX}_{mapExtent.MinY}_{mapExtent.MaxY}");
            _userSettings.MapEditorLastWorkingLocations[_locationId] = stringExtent;

            _userSettingsRepo.Save(new List<UserSettings> { _userSettings });            
        }

        /// <summary>
        /// Raises a change on every assignment, so the view reloads the background even when the
        /// same layer is assigned again.
        /// </summary>
        public ILayer MapBackgroundLayer
        {
            get { return _mapBackgroundLayer; }
            set
            {
                _mapBackgroundLayer = value;
                RaisePropertyChanged(() => MapBackgroundLayer);
            }
        }

        public double MapMinZoom
        {
            get { return _mapMinZoom; }
            set
            {
                _mapMinZoom = value;
                RaisePropertyChanged(() => MapMinZoom);
            }
        }

        public double MapMaxZoom
        {
            get { return _mapMaxZoom; }
            set
            {
                _mapMaxZoom = value;
                RaisePropertyChanged(() => MapMaxZoom);
            }
        }

        /// <summary>
        /// The epsilon comparison treats values that are exactly equal as no change, so those raise
        /// no notification.
        /// </summary>
        public double MapZoom
        {
            get { return _mapZoom; }
            set
            {
                if (Math.Abs(value - _mapZoom) < double.Epsilon)
                {
                    return;
                }

                _mapZoom = value;
                RaisePropertyChanged(() => MapZoom);
            }
        }

        public Coordinate MapCenter
        {
            get { return _mapCenter; }
            set
            {
                if (Equals(value, _mapCenter))
                {
                    return;
                }

                _mapCenter = value;
                RaisePropertyChanged(() => MapCenter);
            }
        }

        /// <summary>
        /// Switched to a drawing tool by the draw commands and set back to Pan by the
        /// MapDefinedGeometry setter.
        /// </summary>
        public Tools MapActiveTool
        {
            get { return _mapActiveTool; }
            set
            {
                if (value == _mapActiveTool)
                {
                    return;
                }

                _mapActiveTool = value;
                RaisePropertyChanged(() => MapActiveTool);
            }
        }

        /// <summary>
        /// Works as a one-way input from the map control: the getter always returns null. A
        /// non-empty geometry goes through validation and the callback with false. In every case
        /// the setter then leaves polygon mode and switches back to Pan.
        /// </summary>
        public Geometry MapDefinedGeometry
        {
            get
            {
                return null;
            }
            set
            {
                if (value != null && !value.IsEmpty)
                {
                    UpdateGeometryLayerWithoutRefresh(value.AsText());
                }

                if (IsDrawingPolygon)
                {
                    IsDrawingPolygon = false;
                }
                MapActiveTool = Tools.Pan;

                RaisePropertyChanged(() => MapDefinedGeometry);
            }
        }

        /// <summary>
        /// Convert.ToInt32 on a null value returns 0, so these never actually yield null. Doubles
        /// are rounded to the nearest even integer at .5; for example, 512345.5 becomes 512346.
        /// </summary>
        public int? CurrentMouseCoordinateX => Convert.ToInt32(_currentMouseCoordinate?.X);

        public int? CurrentMouseCoordinateY => Convert.ToInt32(_currentMouseCoordinate?.Y);

        /// <summary>
        /// Both integer projections are raised as well, because they are derived from this
        /// coordinate.
        /// </summary>
        public Coordinate CurrentMouseCoordinate
        {
            get { return _currentMouseCoordinate; }
            set
            {
                if (Equals(value, _currentMouseCoordinate))
                {
                    return;
                }

                _currentMouseCoordinate = value;
                RaisePropertyChanged(() => CurrentMouseCoordinate);
                RaisePropertyChanged(() => CurrentMouseCoordinateX);
                RaisePropertyChanged(() => CurrentMouseCoordinateY);
            }
        }

        /// <summary>
        /// Only runs when a shape was set. A WinForms timer waits 200 ms on the UI thread, stops
        /// itself after the first tick, and zooms to the geometry once.
        /// </summary>
        public void InitMapControl()
        {
            if (!string.IsNullOrEmpty(_shapeWkt))
            {
                var timer = new System.Windows.Forms.Timer() { Interval = 200 };
                timer.Tick += (sender, args) =>
                {
                    timer.Stop();
                    UpdateGeometryExtent();
                };
                timer.Start();
            }          
        }

        /// <summary>
        /// A null area or empty WKT clears the layer. Otherwise the layer's content is replaced by
        /// the single parsed geometry, and the extent moves to that layer's envelope.
        /// </summary>
        public void SetUserMainAreasLayers(MainAreaStructure mainArea)
        {
            if (mainArea == null || string.IsNullOrEmpty(mainArea.ShapeWkt))
            {
                ((GeometryProvider)_userMainAreasLayer.DataSource).Geometries.Clear();
                RefreshMap();
                return;
            }
            var polygonMainAreas = new List<Geometry> { GeometryFromWKT.Parse(mainArea.ShapeWkt) };
            ((GeometryProvider)_userMainAreasLayer.DataSource).Geometries = polygonMainAreas.ToList();

            MapExtent = _userMainAreasLayer.Envelope;
            RefreshMap();
        }

        /// <summary>
        /// Does not touch _geometryLayer itself; it only validates the shape and hands it to the
        /// callback with true. The selected place and the typed X/Y are cleared only on success.
        /// </summary>
        private void UpdateGeometryLayer(string shapeWkt)
        {
            if (!ValidateShape(shapeWkt))
            {
                return;
            }

            _updateShapeData(shapeWkt, true);
            SelectedSted = null;
            X = null;
            Y = null;
        }

        /// <summary>
        /// Stores the shape for InitMapControl and redraws the geometry layer. It zooms to the
        /// shape only when asked.
        /// </summary>
        public void SetShapeWkt(string shapeWkt, bool isUpdateExtent = false)
        {
            _shapeWkt = shapeWkt;

            UpdateGeometryOnLayer(shapeWkt);            
            if (isUpdateExtent)
            {
                UpdateGeometryExtent();
            }
        }

        /// <summary>
        /// Fits the map to the shape's own envelope, with no margin, unlike UpdateGeometryExtent.
        /// </summary>
        public void MoveMapToShapeWkt(string shapeWkt)
        {
            Geometry geom = GeometryFromWKT.Parse(shapeWkt);
            MapExtent = geom.EnvelopeInternal;
        }

        /// <summary>
        /// Adds a margin of 100 map units on every side. For example, X 1000..2000 becomes
        /// 900..2100. In the offline state it first lifts the maximum zoom to double.MaxValue
        /// before setting the extent. It does nothing when the layer has no envelope.
        /// </summary>
        public void UpdateGeometryExtent()
        {
            if (_geometryLayer.Envelope == null)
            {
                return;
            }
            var shapeEnvelope = _geometryLayer.Envelope;
            shapeEnvelope = new Envelope(shapeEnvelope.MinX - 100, shapeEnvelope.MaxX + 100, shapeEnvelope.MinY - 100, shapeEnvelope.MaxY + 100); // Add extra window border

            if (SelectedNetworkState == "Offline kortvisning")
            {
                MapMaxZoom = Double.MaxValue;
                MapExtent = shapeEnvelope;                
                return;
            }

            MapExtent = shapeEnvelope;            
        }

        /// <summary>
        /// Same as UpdateGeometryLayer but passes false to the callback. It is used for geometry
        /// that was just drawn on the map.
        /// </summary>
        private void UpdateGeometryLayerWithoutRefresh(string shapeWkt)
        {
            if (!ValidateShape(shapeWkt))
            {
                return;
            }

            _updateShapeData(shapeWkt, false);
            
            SelectedSted = null;
            X = null;
            Y = null;
        }

        /// <summary>
        /// Replaces the layer content with the parsed shape, or leaves it empty for null or empty
        /// WKT, and then refreshes.
        /// </summary>
        private void UpdateGeometryOnLayer(string shapeWkt)
        {
            var geometryCollections = ((GeometryProvider)_geometryLayer.DataSource).Geometries;
            
            geometryCollections.Clear();
            if (!string.IsNullOrEmpty(shapeWkt))
            {
                geometryCollections.Add(GeometryFromWKT.Parse(shapeWkt)); 
            }
            
            RefreshMap();
        }

        /// <summary>
        /// Empties the displayed geometry without calling the callback, so the stored shape is
        /// unchanged until a new one is accepted.
        /// </summary>
        private void RemoveGeometryOnLayer()
        {
            var geometryCollections = ((GeometryProvider)_geometryLayer.DataSource).Geometries;
            geometryCollections.Clear();
            RefreshMap();
        }

        /// <summary>
        /// Forces the alpha to 255, so the default "#64FF0000" gives an opaque red outline and
        /// point fill. The polygon fill stays transparent. The refresh is skipped in the locked
        /// state because the map is hidden.
        /// </summary>
        private void UpdateGeometryColorOnLayer()
        {
            Color selectedColor = Color.FromArgb(255, PickerSelectedColor.R, PickerSelectedColor.G, PickerSelectedColor.B);
            _geometryLayer.Style = new VectorStyle()
            {
                Outline = new Pen(selectedColor, 2),                    
                EnableOutline = true, 
                Fill = new SolidBrush(Color.Transparent),
                PointColor = new SolidBrush(selectedColor),
            };
            if (SelectedNetworkState == "Låst kort") { return; }
            RefreshMap();
        }

        /// <summary>
        /// Removing and then re-adding the layer fires the collection-change notifications even
        /// when nothing else changed. As a side effect, the geometry layer ends up last in
        /// MapLayers.
        /// </summary>
        private void RefreshMap()
        {
            // Ensures that MapLayers update is triggered
            if (MapLayers.Contains(_geometryLayer))
            {
                MapLayers.Remove(_geometryLayer);                
            }
            MapLayers.Add(_geometryLayer);
        }

        /// <summary>
        /// The type check runs first: a shape passes only if its type matches a supported flag.
        /// Only then does the service check the shape itself. Each failure shows its own error box
        /// and returns false, so callers skip the callback.
        /// </summary>
        private bool ValidateShape(string shapeWkt)
        {
            var geomType = _geometryService.GetGeomType(shapeWkt);
            if (!(IsShapeSupported && geomType == GeomType.POLYGON) &&
                !(IsLineSupported && geomType == GeomType.LINE) &&
                !(IsPointSupported && geomType == GeomType.POINT))
            {
                System.Windows.MessageBox.Show("Den benyttede type geometri er ikke lovlig", "Fejl",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            if (!_geometryService.ValidateShapeWkt(shapeWkt))
            {
                System.Windows.MessageBox.Show("Linjer må ikke krydse hinanden når du tegner", "Fejl",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unsubscribes with the stored tokens and disposes the vector layers and any background
        /// layers that were created. The current bitmap is frozen when possible.
        /// </summary>
        public void Dispose()
        {
            var eventAggregator = IoC.Container.Current.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<GPSLocationUpdatedEvent>().Unsubscribe(_gpsLocationSub);
            eventAggregator.GetEvent<DownloadStedCompletedEvent>().Unsubscribe(_downloadStedSub);

            _geometryLayer?.Dispose();
            _userMainAreasLayer?.Dispose();
            _userMunicipalityLayer?.Dispose();
            _ortoOnlineLayer?.Dispose();
            _baseOnlineLayer?.Dispose();
            _baseOfflineLayer?.Dispose();
            _ortoOfflineLayer?.Dispose();
            _daiOnlineLayer?.Dispose();

            if (_imageActivitySource != null && _imageActivitySource.CanFreeze)
            {
                _imageActivitySource.Freeze();
            }        
        }

        public ICommand UndoDrawPolygonCommand
        {
            get 
            { 
                return _undoDrawPolygonCommand 
                    ?? (_undoDrawPolygonCommand = new DelegateCommand(DoUndoDrawPolygonCommand)); 
            }
        }

        /// <summary>
        /// Only signals the view through the toggled undo flag. The view performs the undo of the
        /// drawing step.
        /// </summary>
        private void DoUndoDrawPolygonCommand()
        {
            RaiseUndoDrawingGeometryMessageEvent();
        }


        private void RaiseUndoDrawingGeometryMessageEvent()
        {
            UndoDrawingGeometryEvent = !UndoDrawingGeometryEvent;
        }

        /// <summary>
        /// Flipped by RaiseUndoDrawingGeometryMessageEvent. The view reacts to the change
        /// notification, not to the stored value.
        /// </summary>
        public bool UndoDrawingGeometryEvent
        {
            get { return _undoDrawingGeometryEvent; }
            set 
            { 
                _undoDrawingGeometryEvent = value;
                RaisePropertyChanged(() => UndoDrawingGeometryEvent);
            }
        }
    }
}
