/*
 * Backs a popup where the user adds or edits a main area by drawing a polygon on a map or
 * importing one from a GIS file, naming it and saving it. Construction loads the stored user
 * settings, builds the GPS layer, restores the last map extent and copies any existing area. The
 * first assignment to IsMapVisible starts an internet check whose result sets IsOnlineMode, which
 * runs Initialize once to choose the first network state and layer. Those two selections decide
 * which overlay sits in MapLayers and which layer becomes MapBackgroundLayer. Saving requests a
 * token, then runs a Worker that upserts the area, reloads the area list and closes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Infrastructure.Maps;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Views;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.MainAreas;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using log4net;
using Microsoft.Win32;
using NetTopologySuite.Geometries;
using Newtonsoft.Json;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using SharpMap.Data.Providers;
using SharpMap.Layers;
using SharpMap.Styles;
using ILayer = SharpMap.Layers.ILayer;
using Point = NetTopologySuite.Geometries.Point;
using Tools = SharpMap.Forms.MapBox.Tools;

namespace Peltezo.Naturdata.Client.ViewModels.MainArea
{
    public class MainAreaInputViewModel : NotificationObject
    {
        /// <summary>
        /// Passed to AppWindowHelper.RemovePopupControl both by DoClose and when the save worker
        /// completes.
        /// </summary>
        public Guid InstanceId { get; } = Guid.NewGuid();
        private readonly ILog _log;
        private readonly ICurrentUser _currentUser;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly IGeometryService _geometryService;
        private readonly IWindsorContainer _container;
        /// <summary>
        /// Invoked with true once the save worker has completed.
        /// </summary>
        private readonly Action<bool> _refreshData;
        /// <summary>
        /// Receives the main-area list that is fetched again after a save.
        /// </summary>
        private readonly Action<IEnumerable<MainAreaItemDto>> _updateMainAreasMetadata;
        private readonly UserSettings _userSettings;
        private readonly IUserSettingsRepository _userSettingsRepo;

        /// <summary>
        /// Kept so DoClose can unsubscribe from GPSLocationUpdatedEvent.
        /// </summary>
        private SubscriptionToken _gpsLocationSub;

        /// <summary>
        /// Layers drawn over MapBackgroundLayer: the GPS layer from InitMap, the current geometry
        /// layer, and DAIOnlineLayer or OfflineLayer, depending on the selected network state.
        /// </summary>
        public ObservableCollection<ILayer> MapLayers { get; } = new ObservableCollection<ILayer>();

        private string _selectedNetworkState;
        private string _selectedLayer;
        private ILayer _daiOnlineLayer;

        /// <summary>
        /// Builds a new list on each read. The two online entries appear only while IsOnlineMode is
        /// true, so Initialize's First() gives "Online kortvisning" when online and "Offline
        /// kortvisning" otherwise.
        /// </summary>
        public List<string> NetworkStates
        {
            get
            {
                var list = new List<string>();
                if (IsOnlineMode)
                {
                    list.Add("Online kortvisning");
                    list.Add("Online beskyttede naturtyper");
                }
                list.Add("Offline kortvisning");
                return list;
            }
        }

        public List<string> AvailableLayers => new List<string>
        {
            "Basiskort",
            "Ortokort"
        };

        /// <summary>
        /// Example: changing from "Online kortvisning" to "Offline kortvisning" runs
        /// ChangeToOfflineMode, which adds OfflineLayer and limits the zoom. SelectedLayer is then
        /// reassigned, keeping "Ortokort" if it was chosen, so ChangeBackgroundLayer swaps in the
        /// offline variant.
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
                    case "Online kortvisning":
                        ChangeToOnlineMode();
                        break;
                    case "Online beskyttede naturtyper":
                        ChangeToDAIMode();
                        break;
                    case "Offline kortvisning":
                        ChangeToOfflineMode();
                        break;
                }

                RaisePropertyChanged(() => AvailableLayers);
                // The reassignment runs even when the value is unchanged, because the background
                // depends on both selections. A null SelectedLayer, as on the first call from
                // Initialize, becomes "Basiskort".
                SelectedLayer = AvailableLayers.Contains(SelectedLayer)
                    ? SelectedLayer
                    : AvailableLayers.First();
            }
        }

        public string SelectedLayer
        {
            get { return _selectedLayer; }
            set
            {
                _selectedLayer = value;
                RaisePropertyChanged(() => SelectedLayer);
                ChangeBackgroundLayer();
            }
        }

        /// <summary>
        /// Picks the background from the layer choice and from whether the network state is
        /// "Offline kortvisning". Any value other than the three cases throws, so SelectedLayer
        /// must be set to a listed name.
        /// </summary>
        private void ChangeBackgroundLayer()
        {
            switch (SelectedLayer)
            {
                case "Ortokort":
                    MapBackgroundLayer =
                        SelectedNetworkState == "Offline kortvisning" ? OrtoOfflineLayer : OrtoOnlineLayer;
                    break;
                case "Basiskort":
                    MapBackgroundLayer = SelectedNetworkState == "Offline kortvisning"
                        ? BaseOfflineLayer
                        : BaseOnlineLayer;
                    break;
                case "Ingen kort":
                    MapBackgroundLayer = null;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Plain online view: neither overlay stays in MapLayers. The Contains checks let the
        /// method run repeatedly without error.
        /// </summary>
        private void ChangeToOnlineMode()
        {
            MapMaxZoom = 536684d;
            if (MapLayers.Contains(DAIOnlineLayer))
            {
                MapLayers.Remove(DAIOnlineLayer);
            }
            if (MapLayers.Contains(OfflineLayer))
            {
                MapLayers.Remove(OfflineLayer);
            }
        }
        /// <summary>
        /// Keeps DAIOnlineLayer as an overlay. The background still comes from the online variants,
        /// because the state differs from "Offline kortvisning".
        /// </summary>
        private void ChangeToDAIMode()
        {
            MapMaxZoom = 536684d;
            if (MapLayers.Contains(OfflineLayer))
            {
                MapLayers.Remove(OfflineLayer);
            }
            if (!MapLayers.Contains(DAIOnlineLayer))
            {
                MapLayers.Add(DAIOnlineLayer);
            }
        }
        /// <summary>
        /// Uses the configured offline zoom limit. The Contains check keeps OfflineLayer from being
        /// added twice when this state is selected again.
        /// </summary>
        private void ChangeToOfflineMode()
        {
            MapMaxZoom = OfflineMaxZoom;
            if (MapLayers.Contains(DAIOnlineLayer))
            {
                MapLayers.Remove(DAIOnlineLayer);
            }
            if (!MapLayers.Contains(OfflineLayer))
            {
                MapLayers.Add(OfflineLayer);
            }
        }

        /// <summary>
        /// OnlWBesk Mode Layer
        /// </summary>
        private ILayer DAIOnlineLayer => _daiOnlineLayer ?? (_daiOnlineLayer = MapFactory.GetLayer(MapLayerType.DAIOnline));

        /// <summary>
        /// Set once, so InitMapControl runs only on the first IsMapVisible assignment.
        /// </summary>
        private bool _isMapInitialized;

        private bool _isMapVisible;

        /// <summary>
        /// No change notification is raised here. The setter only triggers the one-time map
        /// initialisation.
        /// </summary>
        public bool IsMapVisible
        {
            get
            {
                return _isMapVisible;
            }
            set
            {
                _isMapVisible = value;
                // Any first value, true or false, starts initialisation.
                if (!_isMapInitialized)
                {
                    _isMapInitialized = true;
                    InitMapControl();
                }
            }
        }

        private string _title;

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                // Unchanged values raise no notification.
                if (value == _title) return;
                _title = value;
                RaisePropertyChanged(() => this.Title);
            }
        }

        public int Id { get; private set; }

        /// <summary>
        /// Well-known text of the current shape. BindData, file import and drawing set it, and
        /// RemoveGeometryOnLayer empties it. CanSaving and SetCurrentGeometryLayer both read it.
        /// </summary>
        public string ShapeWkt { get; private set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // Also notifies CanSaving, because saving needs both a name and a shape.
                if (value == _name) return;
                _name = value;
                RaisePropertyChanged(() => Name);
                RaisePropertyChanged(() => CanSaving);
            }
        }      

        private Envelope _mapExtent;

        /// <summary>
        /// Each accepted change is written to user settings before notification, so the extents set
        /// by InitMap, SetCurrentGeometryLayer and the pick-location dialog are all persisted.
        /// </summary>
        public Envelope MapExtent
        {
            get { return _mapExtent; }
            set
            {
                // An equal extent causes neither a save nor a notification.
                if (object.Equals(value, this._mapExtent))
                    return;

                _mapExtent = value;
                SaveLastExtentToUserSettings(_mapExtent);
                RaisePropertyChanged(() => MapExtent);
            }
        }

        private double _mapZoom = 0;

        public double MapZoom
        {
            get { return _mapZoom; }
            set
            {
                // Differences smaller than double.Epsilon count as no change.
                if (Math.Abs(value - _mapZoom) < double.Epsilon)
                    return;

                _mapZoom = value;
                RaisePropertyChanged(() => MapZoom);
            }
        }
        private Coordinate _mapCenter;

        public Coordinate MapCenter
        {
            get { return _mapCenter; }
            set
            {
                if (object.Equals(value, this._mapCenter))
                    return;

                _mapCenter = value;
                RaisePropertyChanged(() => MapCenter);
            }
        }

        private Tools _mapActiveTool;

        public Tools MapActiveTool
        {
            get { return _mapActiveTool; }
            set
            {
                // Same tool: no notification.
                if (value == _mapActiveTool) return;

                _mapActiveTool = value;
                RaisePropertyChanged(() => MapActiveTool);
            }
        }

        private Geometry _mapDefinedGeometry;

        /// <summary>
        /// Receives the polygon the view finished drawing. It ends drawing mode, stores the WKT,
        /// and rebuilds the geometry layer, which also zooms MapExtent to it.
        /// </summary>
        public Geometry MapDefinedGeometry
        {
            get { return _mapDefinedGeometry; }
            set
            {
                if (IsDrawingPolygon)
                {
                    IsDrawingPolygon = false;
                }

                // The backing field is reset to null below after every accepted value, so this
                // check returns early only when value is null.
                if (Equals(value, _mapDefinedGeometry)) return;
                _mapDefinedGeometry = value;
                ShapeWkt = _mapDefinedGeometry.AsText();
                SetCurrentGeometryLayer();

                // The binding sees null here, so an identical polygon drawn next time still counts
                // as a change.
                _mapDefinedGeometry = null; // need to reset this, for wpf map to re-render - if drawing the same polygon more than one time.
                RaisePropertyChanged(() => MapDefinedGeometry);
                
                // Switching to None and back re-arms the polygon tool on the map control for the
                // next drawing.
                MapActiveTool = Tools.None; // For regress currently tool
                MapActiveTool = Tools.DrawPolygon; // For regress currently tool
                RaisePropertyChanged(() => CanSaving);
            }
        }

        /// <summary>
        /// The connection check runs on a separate task, and its result is assigned to IsOnlineMode
        /// on that task, which triggers Initialize. Meanwhile the shape bound from an existing area
        /// is displayed straight away.
        /// </summary>
        public void InitMapControl()
        {
            Task.Factory.StartNew<bool>(() => IsOnlineMode = InternetHelper.HasInternetConnection());
            SetCurrentGeometryLayer();
        }
        private VectorLayer _currentGPSLocationLayer;
        private ICommand _goToGPSLocationCommand;

        public ICommand GoToGPSLocationCommand
        {
            get { return _goToGPSLocationCommand ?? (_goToGPSLocationCommand = new DelegateCommand(DoGoToGPSLocationCommand)); }
        }

        /// <summary>
        /// The GPS layer holds at most the single latest Point, so the cast holds. When no position
        /// has arrived yet the list is empty and nothing moves.
        /// </summary>
        private void DoGoToGPSLocationCommand()
        {
            var geom = ((GeometryProvider)_currentGPSLocationLayer.DataSource).Geometries.FirstOrDefault();
            if (geom == null)
            {
                return;
            }

            MapCenter = ((Point)geom).Coordinate;
        }

        private ICommand _changeLayerOrtoCommand;

        public ICommand ChangeLayerOrtoCommand
        {
            get { return _changeLayerOrtoCommand ?? (_changeLayerOrtoCommand = new DelegateCommand(DoChangeLayerOrtoCommand)); }
        }

        /// <summary>
        /// Changes the background directly, without going through SelectedLayer. Assigning
        /// OfflineLayer also changes which layer ChangeToOfflineMode later adds to or removes from
        /// MapLayers.
        /// </summary>
        private void DoChangeLayerOrtoCommand()
        {
            if (IsOnlineMode)
            {
                OnlineLayer = OrtoOnlineLayer;
                MapBackgroundLayer = OnlineLayer;
                return;
            }

            OfflineLayer = OrtoOfflineLayer;
            MapBackgroundLayer = OfflineLayer;
        }

        private ICommand _changeLayerBaseCommand;

        public ICommand ChangeLayerBaseCommand
        {
            get { return _changeLayerBaseCommand ?? (_changeLayerBaseCommand = new DelegateCommand(DoChangeLayerBaseCommand)); }
        }

        /// <summary>
        /// Mirrors DoChangeLayerOrtoCommand with the base layers.
        /// </summary>
        private void DoChangeLayerBaseCommand()
        {
            if (IsOnlineMode)
            {
                OnlineLayer = BaseOnlineLayer;
                MapBackgroundLayer = OnlineLayer;
                return;
            }

            OfflineLayer = BaseOfflineLayer;
            MapBackgroundLayer = OfflineLayer;
        }

        private ICommand _changeOnlineModeCommand;

        private ILayer _currentGeometryLayer;

        /// <summary>
        /// Created on first read and cached. A null result from MapFactory is not cached, so the
        /// factory is asked again on the next read.
        /// </summary>
        private ILayer BaseOnlineLayer => _baseOnlineLayer ?? (_baseOnlineLayer = MapFactory.GetLayer(MapLayerType.BaseOnline));

        private ILayer OrtoOnlineLayer => _ortoOnlineLayer ?? (_ortoOnlineLayer = MapFactory.GetLayer(MapLayerType.OrtoOnline));

        private ILayer _onlineLayer;
        private ILayer OnlineLayer
        {
            // Defaults to the ortho layer and falls back to the base layer when that is null.
            get { return _onlineLayer ?? (_onlineLayer = OrtoOnlineLayer ?? BaseOnlineLayer); }
            set { _onlineLayer = value; }
        }

        /// <summary>
        /// Offline tile layers are built in GeometryService.DefaultCoordinateSystemId.
        /// </summary>
        private ILayer BaseOfflineLayer => _baseOfflineLayer ?? (_baseOfflineLayer = MapFactory.GetOfflineTileLayer(MapLayerType.BaseOffline, GeometryService.DefaultCoordinateSystemId));

        private ILayer OrtoOfflineLayer => _ortoOfflineLayer ?? (_ortoOfflineLayer = MapFactory.GetOfflineTileLayer(MapLayerType.OrtoOffline, GeometryService.DefaultCoordinateSystemId));

        private ILayer _offlineLayer;
        private ILayer OfflineLayer
        {
            get { return _offlineLayer ?? (_offlineLayer = OrtoOfflineLayer ?? BaseOfflineLayer); }
            set { _offlineLayer = value; }
        }

        /// <summary>
        /// Lifts the zoom limit. When no online layer can be created, a message is shown and the
        /// background stays unchanged.
        /// </summary>
        private void DoChangeOnlineModeCommand()
        {
            MapMaxZoom = Double.MaxValue;
            if (OnlineLayer == null)
            {
                MessageBox.Show("Can't connect to map server");
                return;
            }
            MapBackgroundLayer = OnlineLayer;
        }

        public ICommand ChangeOnlineModeCommand
        {
            get { return _changeOnlineModeCommand ?? (_changeOnlineModeCommand = new DelegateCommand(DoChangeOnlineModeCommand)); }
        }


        private ICommand _changeOfflineModeCommand;

        public ICommand ChangeOfflineModeCommand
        {
            get { return _changeOfflineModeCommand ?? (_changeOfflineModeCommand = new DelegateCommand(DoChangeOfflineModeCommand)); }
        }

        /// <summary>
        /// Applies the configured offline zoom limit, then shows OfflineLayer. When no offline
        /// layer exists, it asks the user to download the map.
        /// </summary>
        private void DoChangeOfflineModeCommand()
        {
            MapMaxZoom = OfflineMaxZoom;
            if (OfflineLayer == null)
            {
                MessageBox.Show("Please download offline map!");
                return;
            }
            MapBackgroundLayer = OfflineLayer;
        }

        private ILayer _mapBackgroundLayer;

        public ILayer MapBackgroundLayer
        {
            get
            {
                return this._mapBackgroundLayer;
            }
            set
            {
                this._mapBackgroundLayer = value;
                this.RaisePropertyChanged(() => this.MapBackgroundLayer);
            }
        }

        /// <summary>
        /// Read once per process with double.Parse in the current culture. A missing or unparsable
        /// "OfflineMaxZoom" setting makes type initialisation fail.
        /// </summary>
        private static double OfflineMaxZoom { get; } = double.Parse(ConfigurationManager.AppSettings["OfflineMaxZoom"]);
        /// <summary>
        /// The map starts with the offline limit until a network state is chosen.
        /// </summary>
        private double _mapMaxZoom = OfflineMaxZoom;

        public double MapMaxZoom
        {
            get
            {
                return this._mapMaxZoom;
            }
            set
            {
                this._mapMaxZoom = value;
                this.RaisePropertyChanged(() => this.MapMaxZoom);
            }
        }

        private bool _mapVisibility = true;

        /// <summary>
        /// Set to false when saving starts.
        /// </summary>
        public bool MapVisibility
        {
            get
            {
                return this._mapVisibility;
            }
            set
            {
                this._mapVisibility = value;
                this.RaisePropertyChanged(() => this.MapVisibility);
            }
        }

        /// <summary>
        /// A null mainArea means a new area: Id stays 0 and no shape is shown.
        /// </summary>
        public MainAreaInputViewModel(
            ILog log,
            ICurrentUser currentUser,
            IRequestSecurityToken requestSecurityToken,
            IGeometryService geometryService,
            IWindsorContainer container,
            IUserSettingsRepository userSettingsRepo,
            Action<bool> freshData,
            Action<IEnumerable<MainAreaItemDto>> updateMainAreasMetadata,
            MainAreaItemDto mainArea)
        {
            _log = log;
            _currentUser = currentUser;
            _requestSecurityToken = requestSecurityToken;
            _geometryService = geometryService;
            _refreshData = freshData;
            _updateMainAreasMetadata = updateMainAreasMetadata;

            _container = container;
            _userSettingsRepo = userSettingsRepo;

            _title = "Tilføj hovedområde";
            SelectGmlFileCommand = new DelegateCommand(DoSelectGmlFile);
            SaveAndCloseCommand = new DelegateCommand(DoSaveAndClose);
            this._closeCommand = new DelegateCommand(DoClose);

            // Must come before InitMap, which reads MapEditorLastWorkingLocation. The first stored
            // settings record is used, or a fresh one when none exists.
            this._userSettings = userSettingsRepo.GetAll().FirstOrDefault() ?? new UserSettings();

            InitMap();
            BindData(mainArea);
        }

        /// <summary>
        /// Builds the GPS layer, restores the extent, then subscribes to GPS updates.
        /// </summary>
        private void InitMap()
        {
            var gpsGeometries = new List<Geometry>();
            // Seeds the layer with the last known position, if there is one.
            if (GPSLocationUpdatedEvent.Current != null)
            {
                gpsGeometries.Add(new Point(GPSLocationUpdatedEvent.Current));
            }
            _currentGPSLocationLayer = new VectorLayer("GPS layer", new GeometryProvider(gpsGeometries)) { SRID = GeometryService.DefaultCoordinateSystemId, Style = new VectorStyle() };

            MapLayers.Add(_currentGPSLocationLayer);

            if (!string.IsNullOrEmpty(_userSettings.MapEditorLastWorkingLocation))
            {
                // Expects "minX_maxX_minY_maxY" as written by SaveLastExtentToUserSettings. For
                // example, "10_20_30_40" gives Envelope(10, 20, 30, 40). Assigning it through
                // MapExtent writes the same string back.
                var envelopeStr = _userSettings.MapEditorLastWorkingLocation.Split('_');

                MapExtent = new Envelope(
                    double.Parse(envelopeStr[0]),  // minX
                    double.Parse(envelopeStr[1]),  // maxX
                    double.Parse(envelopeStr[2]),  // minY
                    double.Parse(envelopeStr[3])); // maxY
            }

            else
            {
                // Falls back to MapFactory.DKBBox when no extent was stored.
                MapExtent = MapFactory.DKBBox;
            }

            // The event aggregator comes from the global IoC container, not from the injected
            // _container.
            _gpsLocationSub = IoC.Container.Current.Resolve<IEventAggregator>().GetEvent<GPSLocationUpdatedEvent>().Subscribe(OnUpdateGPSLocationChanged);
        }

        /// <summary>
        /// Replaces the single GPS point. The map is redrawn only when the new position lies inside
        /// the current extent.
        /// </summary>
        private void OnUpdateGPSLocationChanged(Coordinate locationCoordinate)
        {
            var geometries = ((GeometryProvider)(_currentGPSLocationLayer.DataSource))?.Geometries;
            if (geometries == null)
            {
                return;
            }
            geometries.Clear();
            geometries.Add(new Point(locationCoordinate));

            if (MapExtent.Contains(locationCoordinate))
            {
                RefreshMap();
            }
        }

        /// <summary>
        /// Removing and re-adding raises collection changes that the map view reacts to. Afterwards
        /// the GPS layer is last in MapLayers.
        /// </summary>
        private void RefreshMap()
        {
            MapLayers.Remove(_currentGPSLocationLayer);
            MapLayers.Add(_currentGPSLocationLayer);
        }
        /// <summary>
        /// Writes the backing _name field, so no notification is raised. A null ShapeWkt becomes
        /// empty, which counts as "no shape" for CanSaving and SetCurrentGeometryLayer.
        /// </summary>
        private void BindData(MainAreaItemDto mainArea)
        {
            if (mainArea == null)
            {
                return;
            }

            Id = mainArea.Id;
            ShapeWkt = mainArea.ShapeWkt ?? string.Empty;            
            _name = mainArea.Name;
        }

        private ILayer _baseOfflineLayer;
        private ILayer _ortoOfflineLayer;

        private ILayer _ortoOnlineLayer;
        private ILayer _baseOnlineLayer;

        private bool _isOnlineMode;

        private ICommand _cancelDrawPolygonCommand;
        private ICommand _undoDrawPolygonCommand;

        /// <summary>
        /// Each call flips the flag, so every call raises a change. The view responds to the
        /// change, not to the value.
        /// </summary>
        private void RaiseFinishDrawingGeometryMessageEvent()
        {
            this.FinishDrawingGeometryEvent = !FinishDrawingGeometryEvent;
        }

        private void RaiseUndoDrawingGeometryMessageEvent()
        {
            this.UndoDrawingGeometryEvent = !UndoDrawingGeometryEvent;
        }

        public ICommand CancelDrawPolygonCommand => _cancelDrawPolygonCommand ?? (_cancelDrawPolygonCommand = new DelegateCommand(DoCancelDrawPolygonCommand));
        public ICommand UndoDrawPolygonCommand => _undoDrawPolygonCommand ?? (_undoDrawPolygonCommand = new DelegateCommand(DoUndoDrawPolygonCommand));

        private void DoUndoDrawPolygonCommand()
        {
            RaiseUndoDrawingGeometryMessageEvent();
        }
        private bool _undoDrawingGeometryEvent;
        /// <summary>
        /// Toggled by RaiseUndoDrawingGeometryMessageEvent to ask the view to undo the last drawing
        /// step.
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

        private void DoCancelDrawPolygonCommand()
        {
            RaiseCancelDrawingGeometryMessageEvent();
        }


        private ICommand _finishDrawPolygonCommand;
        public ICommand FinishDrawPolygonCommand
        {
            get { return _finishDrawPolygonCommand ?? (_finishDrawPolygonCommand = new DelegateCommand(DoFinishDrawPolygonCommand)); }
        }

        private void DoFinishDrawPolygonCommand()
        {
            RaiseFinishDrawingGeometryMessageEvent();
        }

        /// <summary>
        /// Skips extents whose MinX and MaxX are both zero. For any other extent, e.g. x 10..20 and
        /// y 30..40, it stores "10_20_30_40" and saves the single settings record.
        /// </summary>
        private void SaveLastExtentToUserSettings(Envelope mapExtent)
        {
            if (Math.Abs(mapExtent.MinX) < double.Epsilon && Math.Abs(mapExtent.MaxX) < double.Epsilon)
                return;

            _userSettings.MapEditorLastWorkingLocation =
                string.Format($"{mapExtent.MinX}_{mapExtent.MaxX}_{mapExtent.MinY}_{mapExtent.MaxY}");
            _userSettingsRepo.Save(new List<UserSettings> { _userSettings });
        }

        private ICommand _moveToLocationCommand;

        public ICommand MoveToLocationCommand
        {
            get { return _moveToLocationCommand ?? (_moveToLocationCommand = new DelegateCommand(DoMoveToLocationCommand)); }
        }

        /// <summary>
        /// Shows PickLocationView modally. Only a true dialog result applies the picked envelope,
        /// and the MapExtent setter then persists it.
        /// </summary>
        private void DoMoveToLocationCommand()
        {
            var vm = _container.Resolve<PickLocationViewModel>();

            var willRefresh = new PickLocationView()
            {
                DataContext = vm,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            }.ShowDialog();

            if (willRefresh.HasValue && willRefresh.Value)
            {
                MapExtent = vm.PickedEnvelope;
            }
        }
        /// <summary>
        /// Always removes the previous geometry layer first. With no WKT it stops there, leaving no
        /// shape shown. Otherwise it adds a new layer and zooms to its envelope, which also saves
        /// that extent.
        /// </summary>
        public void SetCurrentGeometryLayer()
        {
            if (_currentGeometryLayer != null)
            {
                MapLayers.Remove(_currentGeometryLayer);
            }

            if (string.IsNullOrEmpty(ShapeWkt)) return;

            _currentGeometryLayer = CreateLayer("CurrentGeometryLayer", ShapeWkt);
            MapLayers.Add(_currentGeometryLayer);
            MapExtent = _currentGeometryLayer.Envelope;
        }

        /// <summary>
        /// GeometryProvider parses the WKT, and the layer's SRID is set explicitly.
        /// </summary>
        private ILayer CreateLayer(string name, string shapeWkt)
        {
            var layer = new VectorLayer(name, new GeometryProvider(shapeWkt)) { SRID = 900109 };
            return layer;
        }

        public ICommand SelectGmlFileCommand { get; }

        /// <summary>
        /// Select Gml file event
        /// </summary>
        private void DoSelectGmlFile()
        {
            // Accepts one file. The geometry service converts it to WKT, and only polygons replace
            // the current shape. Other geometry types show a message and leave the previous shape
            // in place.
            var openFileDialog = new OpenFileDialog
            {
                Multiselect = false,
                Filter = "Gis File (gml,tab,mif,mid,shp)|*.gml;*.tab;*.mif;*.mid;*.shp"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                var wkt = _geometryService.ConvertToWktFromGisFile(openFileDialog.FileName);
                if (_geometryService.GetGeomType(wkt) == GeomType.Polygon)
                {
                    ShapeWkt = wkt;
                    SetCurrentGeometryLayer();
                }
                else
                {
                    MessageBox.Show("Only support polygon");
                }
            }

            // Raised even when the dialog is cancelled.
            RaisePropertyChanged(() => CanSaving);
        }

        public bool CanSaving
        {
            // True only when both a name and a shape are present.
            get { return !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(ShapeWkt); }
        }

        public ICommand SaveAndCloseCommand { get; }

        private bool _isClickedSave;
        /// <summary>
        /// The flag is never reset, so after the first click every later click does nothing for
        /// this instance's lifetime.
        /// </summary>
        private void DoSaveAndClose()
        {
            if (_isClickedSave) return;
            _isClickedSave = true;

            MapVisibility = false;

            // Saving runs inside the callback passed to RequestToken.
            _requestSecurityToken.RequestToken(() =>
            {
                ExecuteSaving();
            });
        }

        /// <summary>
        /// The request carries Id, so an area loaded by BindData is sent with its Id, while a new
        /// one is sent with 0. The upsert task is added before the task that reloads the area list.
        /// When the worker completes, the caller's data is refreshed and the popup is removed.
        /// </summary>
        private void ExecuteSaving()
        {
            var request = new UpsertMainAreaRequest
            {
                Id = this.Id,
                Name = _name,
                ShapeWkt = this.ShapeWkt,
                UsageType = 1
            };

            // The whole request, including the WKT, is logged as JSON.
            _log.Info("Update MainArea: " + JsonConvert.SerializeObject(request));

            var dict = new List<ITask>();
            var saveTask = new UpdateUserMainAreaTask(_log, request);

            dict.Add(saveTask);


            var getMainArea = new GetCollectionUserMainAreaListTask(_log,
                items =>
                {
                    _updateMainAreasMetadata.Invoke(items);
                }, _currentUser, false);
            getMainArea.SetTitle("Henter hovedområder");

            dict.Add(getMainArea);

            var dialog = new Worker(new ScenarioImpl("", dict), _log)
            {
                InvokeOnCompleteCloseButtonClicked = true
            };
            dialog.WorkerCompleted += (w) =>
            {
                _refreshData.Invoke(true);
                AppWindowHelper.RemovePopupControl(InstanceId);
            };
            dialog.Run();
        }

        /// <summary>
        /// Close event
        /// </summary>
        public ICommand CloseCommand => _closeCommand;
        private readonly ICommand _closeCommand;

        /// <summary>
        /// Removes the popup and drops the GPS subscription.
        /// </summary>
        private void DoClose()
        {
            AppWindowHelper.RemovePopupControl(InstanceId);
            IoC.Container.Current.Resolve<IEventAggregator>().GetEvent<GPSLocationUpdatedEvent>().Unsubscribe(_gpsLocationSub);
        }
        /// <summary>
        /// Each assignment refreshes both lists, but Initialize acts only on the first one. Later
        /// changes update NetworkStates without changing the current selection.
        /// </summary>
        public bool IsOnlineMode
        {
            get { return this._isOnlineMode; }
            set
            {
                this._isOnlineMode = value;
                RaisePropertyChanged(() => AvailableLayers);
                RaisePropertyChanged(() => NetworkStates);
                Initialize();
            }
        }

        private bool _isInitialized;

        /// <summary>
        /// Selects the first network state, which also sets a layer, then sets the first layer
        /// explicitly.
        /// </summary>
        private void Initialize()
        {
            if (_isInitialized) return;
            _isInitialized = true;
            SelectedNetworkState = NetworkStates.First();
            SelectedLayer = AvailableLayers.First();
        }

        private ICommand _drawPolygonCommand;

        public ICommand DrawPolygonCommand
        {
            get
            {
                return this._drawPolygonCommand
                       ?? (this._drawPolygonCommand = new DelegateCommand(DoDrawPolygonCommand));
            }
        }

        /// <summary>
        /// Clears the current shape, then arms the polygon tool and flags drawing mode. The
        /// MapDefinedGeometry setter clears the flag again.
        /// </summary>
        private void DoDrawPolygonCommand()
        {
            RemoveGeometryOnLayer();
            MapActiveTool = Tools.DrawPolygon;
            IsDrawingPolygon = true;
        }

        /// <summary>
        /// Empties ShapeWkt and removes the geometry layer from the map.
        /// </summary>
        private void RemoveGeometryOnLayer()
        {
            ShapeWkt = string.Empty;
            SetCurrentGeometryLayer();
        }

        private bool _isDrawingPolygon;

        /// <summary>
        /// Set by DoDrawPolygonCommand and cleared when a drawn geometry arrives.
        /// </summary>
        public bool IsDrawingPolygon
        {
            get
            {
                return _isDrawingPolygon;
            }
            set
            {
                _isDrawingPolygon = value;
                this.RaisePropertyChanged(() => this.IsDrawingPolygon);
            }
        }
        private bool _finishDrawingGeometryEvent;

        /// <summary>
        /// Toggled to tell the view to finish the polygon being drawn.
        /// </summary>
        public bool FinishDrawingGeometryEvent
        {
            get { return _finishDrawingGeometryEvent; }
            set
            {
                _finishDrawingGeometryEvent = value;
                this.RaisePropertyChanged(() => this.FinishDrawingGeometryEvent);
            }
        }

        private bool _cancelDrawingGeometryEvent;

        /// <summary>
        /// Toggled to tell the view to cancel the polygon being drawn.
        /// </summary>
        public bool CancelDrawingGeometryEvent
        {
            get { return _cancelDrawingGeometryEvent; }
            set
            {
                _cancelDrawingGeometryEvent = value;
                this.RaisePropertyChanged(() => this.CancelDrawingGeometryEvent);
            }
        }

        /// <summary>
        /// Flips the flag, like the finish and undo signals.
        /// </summary>
        private void RaiseCancelDrawingGeometryMessageEvent()
        {
            this.CancelDrawingGeometryEvent = !CancelDrawingGeometryEvent;
        }
    }
}
