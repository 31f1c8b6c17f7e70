/*
 * Drives a map window in which the user picks grid cells to keep as offline map areas. Choosing
 * the base or orto background builds the matching grid (1 km or 250 m cells) and merges in the
 * areas saved in the repository. Clicks, dragging with the custom tool and region selection set
 * IsNew, IsEmpty and Deleted on areas and add them to or remove them from _selectedAreas.
 * RefreshAreasOnMap then sorts the areas into five styled vector layers. Update saves the
 * selection, reloads and publishes an event, while Cancel only reloads; the constructor's call to
 * InitLayersOnMap triggers the first load, which the area lists and HasChangeOnMap depend on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NetTopologySuite.Geometries;
using Peltezo.Naturdata.Client.Comparers;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Infrastructure.Maps;
using SharpMap.Layers;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using log4net;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using SharpMap.Converters.WellKnownText;
using SharpMap.Data.Providers;
using SharpMap.Forms.Tools;
using SharpMap.Styles;
using Tools = SharpMap.Forms.MapBox.Tools;

namespace Peltezo.Naturdata.Client.ViewModels.OfflineMap
{
    public class DownloadOfflineMapViewModel : NotificationObject
    {
        #region Private members

        protected readonly ILog _log;
        protected readonly IRequestSecurityToken _requestSecurityToken;
        protected readonly IRegionRepository _regionRepo;
        protected readonly IOfflineMapAreaRepository _offlineAreaRepo;
        protected readonly IUserSettingsRepository _userSettingsRepo;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly IGeometryService _geometryService;

        private Envelope _mapExtent;
        private double _mapZoom;
        private double _mapSRID;

        /// <summary>
        /// Each layer's GeometryProvider gets a new geometry list on every RefreshAreasOnMap call.
        /// </summary>
        private VectorLayer _emptyAreasLayer;
        private VectorLayer _newAreasLayer;
        private VectorLayer _completedAreasLayer;
        private VectorLayer _notCompletedAreasLayer;
        private VectorLayer _deletedAreasLayer;
        /// <summary>
        /// The full grid for the current map type. LoadAreas replaces each grid entry that has a
        /// saved counterpart with the saved object, so a lookup here returns the same instance that
        /// _selectedAreas holds.
        /// </summary>
        private List<OfflineMapArea> _allAreas;
        /// <summary>
        /// A separate copy of the saved list taken at load time. HasChangeOnMap compares its count
        /// with _selectedAreas.
        /// </summary>
        private List<OfflineMapArea> _currentAreas;
        /// <summary>
        /// Saved areas plus the ones the user has added since the last load.
        /// </summary>
        private List<OfflineMapArea> _selectedAreas;

        private string _offlineMapDownloadStatus;
        private bool _isBaseLayerSelected;
        private bool _isOrtoLayerSelected;

        private Tools _mapActiveTool;
        private MapTool _mapCustomMapTool;

        #endregion Private members

        #region Commands

        public ICommand CancelCommand { get; private set; }
        public ICommand UpdateCommand { get; private set; }
        public ICommand ClearExistingAreasCommand { get; private set; }
        public ICommand OnMapMouseClickedCommand { get; private set; }
        public ICommand OnMapMouseDoubleClickedCommand { get; private set; }
        public ICommand SelectMainAreaCommand { get; private set; }
        public ICommand CloseCommand { get; }
 
        #endregion Commands
 
        public ILayer MapBackgroundLayer { get; set; }

        public Envelope MapExtent
        {
            get { return _mapExtent; }
            set
            {
                _mapExtent = value;
                RaisePropertyChanged(() => MapExtent);
            }
        }

        public double MapZoom
        {
            get { return _mapZoom; }
            set
            {
                _mapZoom = value;
                RaisePropertyChanged(() => MapZoom);
            }
        }

        public double MapSRID
        {
            get { return _mapSRID; }
            set
            {
                _mapSRID = value;
                RaisePropertyChanged(() => MapSRID);
            }
        }

        /// <summary>
        /// Builds a new list on each read, always holding the same two online layer types.
        /// </summary>
        public List<MapLayerType> SupportedLayers
        {
            get { return new List<MapLayerType> { MapLayerType.BaseOnline, MapLayerType.OrtoOnline }; }
        }

        public ObservableCollection<ILayer> MapLayers { get; } = new ObservableCollection<ILayer>();
        /// <summary>
        /// Background tile layers, each created once per layer type and reused when the user
        /// switches back.
        /// </summary>
        readonly Dictionary<MapLayerType, ILayer> _cachedLayers = new Dictionary<MapLayerType, ILayer>();
        private OfflineMapType _selectedMapType = OfflineMapType.Tile1km;


        public DownloadOfflineMapViewModel(ILog log,
            IRegionRepository regionRepo, IOfflineMapAreaRepository offlineAreaRepo,
            IUserSettingsRepository userSettingsRepo, IRequestSecurityToken requestSecurityToken, IGeometryService geometryService, IEventAggregator eventAggregator)
        {
            _log = log;
            _requestSecurityToken = requestSecurityToken;
            _offlineAreaRepo = offlineAreaRepo;
            _regionRepo = regionRepo;
            _eventAggregator = eventAggregator;
            _geometryService = geometryService;
            _userSettingsRepo = userSettingsRepo;

            UpdateCommand = new DelegateCommand(DoUpdateAreas);
            CancelCommand = new DelegateCommand(DoCancel);

            CloseCommand = new DelegateCommand<Window>(DoClose);
            ClearExistingAreasCommand = new DelegateCommand(DoClearExistingAreas);
            SelectMainAreaCommand = new DelegateCommand(DoSelectMainArea);
            OnMapMouseClickedCommand = new DelegateCommand<Coordinate>(OnMapMouseClicked);
            OnMapMouseDoubleClickedCommand = new DelegateCommand<Coordinate>(OnMapMouseDoubleClicked);

            // Region choices for DoSelectMainArea, sorted by text with the Danish comparer. The
            // layer setup that follows loads the areas, so HasChangeOnMap and the mouse handlers
            // need it to have run first.
            Regions = _regionRepo.GetIdTextsByType(RegionType.Sogn).OrderBy(m => m.Text, new DanishStringComparer()).ToList();

            // Init layers for drawing
            InitLayersOnMap();
        }

        private void DoClose(Window window)
        {
            // A null window is ignored.
            window?.Close();
        }

        /// <summary>
        /// Adds every grid cell that intersects the chosen region as a new area. Cells that are
        /// already selected keep their flags. Without a selected region nothing happens.
        /// </summary>
        private void DoSelectMainArea()
        {
            if (SelectedRegion == null)
                return;

            var region = _regionRepo.GetBy(SelectedRegion.Id);
            var regionGeometry = GeometryFromWKT.Parse(region.ShapeWkt);
            // The region's bounding envelope, taken through a geometry collection, is used as a
            // cheap pre-filter for the loop below.
            var regionEnvelope =
                ((Geometry)
                    MapFactory.ConvertToGeometryCollection(new Geometry[] { regionGeometry }))
                        .EnvelopeInternal;

            foreach (var area in _allAreas)
            {
                var areaGeometry = MapFactory.ConvertOfflineMapAreaToGeometry(area);
                // The envelope test runs first, so the exact and more costly polygon intersection
                // only runs for cells near the region.
                if (regionEnvelope.Intersects(areaGeometry.EnvelopeInternal) && regionGeometry.Intersects(areaGeometry))
                {
                    if (!_selectedAreas.Contains(area))
                    {
                        area.IsNew = true;
                        area.IsEmpty = false;
                        _selectedAreas.Add(area);
                    }
                }
            }
            RaisePropertyChanged(() => HasChangeOnMap);
            RefreshAreasOnMap();
        }

        public string OfflineMapDownloadStatus
        {
            get { return _offlineMapDownloadStatus; }
            set
            {
                _offlineMapDownloadStatus = value;
                RaisePropertyChanged(() => OfflineMapDownloadStatus);
            }
        }

        public List<IdText> Regions { get; }

        public IdText SelectedRegion { get; set; }

        /// <summary>
        /// Removes only the areas added in this session. Saved areas stay selected. ToList makes a
        /// snapshot first, so removing from _selectedAreas inside the loop is not done while that
        /// list is being enumerated.
        /// </summary>
        private void DoClearExistingAreas()
        {
            _selectedAreas.Where(p => p.IsNew).ToList().ForEach(p =>
            {
                p.IsNew = false;
                p.IsEmpty = true;
                _selectedAreas.Remove(p);
            });
            RefreshAreasOnMap();
            RaisePropertyChanged(() => HasChangeOnMap);

        }

        /// <summary>
        /// Setting this to true clears the orto flag, switches to 1 km cells and the base
        /// background, and reloads areas from the repository, which drops any unsaved selection.
        /// Setting it to false only updates the flags and map type, with no reload.
        /// </summary>
        public bool IsBaseLayerSelected
        {
            get { return _isBaseLayerSelected; }
            set
            {
                // The guard stops a repeated assignment from reloading and throwing away the
                // user's selection.
                if (_isBaseLayerSelected == value)
                    return;

                _isBaseLayerSelected = value;
                _isOrtoLayerSelected = value == false;

                _selectedMapType = OfflineMapType.Tile1km;

                RaisePropertyChanged(() => IsBaseLayerSelected);

                if (_isBaseLayerSelected)
                {
                    SetBackgroundLayer(MapLayerType.BaseOnline);
                    LoadAreas();
                    RefreshAreasOnMap();
                }
            }
        }

        /// <summary>
        /// Mirror of IsBaseLayerSelected for the orto background with 250 m cells. Only a change to
        /// true swaps the background and reloads.
        /// </summary>
        public bool IsOrtoLayerSelected
        {
            get { return _isOrtoLayerSelected; }
            set
            {
                if (_isOrtoLayerSelected == value)
                    return;

                _isOrtoLayerSelected = value;
                _isBaseLayerSelected = value == false;

                _selectedMapType = OfflineMapType.Tile250m;

                RaisePropertyChanged(() => IsOrtoLayerSelected);

                if (_isOrtoLayerSelected)
                {
                    SetBackgroundLayer(MapLayerType.OrtoOnline);
                    LoadAreas();
                    RefreshAreasOnMap();
                }
            }
        }

        public Tools MapActiveTool
        {
            get { return _mapActiveTool; }
            set
            {
                _mapActiveTool = value;
                RaisePropertyChanged(() => MapActiveTool);
            }
        }

        /// <summary>
        /// Clearing the custom tool switches the active tool back to Pan.
        /// </summary>
        public MapTool MapCustomTool
        {
            get { return _mapCustomMapTool; }
            set
            {
                _mapCustomMapTool = value;
                RaisePropertyChanged(() => MapCustomTool);

                if (_mapCustomMapTool == null)
                    this.MapActiveTool = Tools.Pan;
            }
        }

        private bool _isMapMouseDown;
        private OfflineMapArea _lastHoveredArea;

        /// <summary>
        /// Pressing or releasing the button forgets the last hovered cell, so a new drag can toggle
        /// the same cell again.
        /// </summary>
        public bool IsMapMouseDown
        {
            get { return _isMapMouseDown; }
            set
            {
                _isMapMouseDown = value;
                _lastHoveredArea = null;
            }
        }

        /// <summary>
        /// Write-only input from the view. It acts only while the button is held and the custom
        /// tool is active.
        /// </summary>
        public Coordinate CurrentMouseCoordinate
        {
            set
            {
                if (!IsMapMouseDown || MapActiveTool != Tools.Custom)
                    return;

                OnMapMouseDownAndHovering(value);
            }
        }

        /// <summary>
        /// Toggles the first cell whose envelope contains the point. Skipping the last hovered cell
        /// means a drag toggles each cell once, not on every mouse move inside it. Unlike a click,
        /// this removes saved areas from the selection instead of marking them Deleted.
        /// </summary>
        private void OnMapMouseDownAndHovering(Coordinate coordinate)
        {
            var offlineMapArea = _allAreas.Find(area => MapFactory.ConvertOfflineMapAreaToEnvelope(area).Contains(coordinate.X, coordinate.Y));

            if (offlineMapArea == null || offlineMapArea == _lastHoveredArea)
                return;

            _lastHoveredArea = offlineMapArea;

            if (IsBaseLayerSelected)
            {
                if (!_selectedAreas.Contains(offlineMapArea))
                {
                    offlineMapArea.IsEmpty = false;
                    offlineMapArea.IsNew = true;
                    _selectedAreas.Add(offlineMapArea);
                }
                else
                {
                    offlineMapArea.IsNew = false;
                    offlineMapArea.IsEmpty = true;
                    _selectedAreas.Remove(offlineMapArea);
                }
            }
            else
            {
                if (!_selectedAreas.Contains(offlineMapArea))
                {
                    offlineMapArea.IsEmpty = false;
                    offlineMapArea.IsNew = true;
                    _selectedAreas.Add(offlineMapArea);
                }
                else
                {
                    offlineMapArea.IsNew = false;
                    offlineMapArea.IsEmpty = true;
                    _selectedAreas.Remove(offlineMapArea);
                }
            }
            RefreshAreasOnMap();
            RaisePropertyChanged(() => HasChangeOnMap);
        }

        /// <summary>
        /// An unselected cell becomes a new selection. A selected cell that is new or empty is
        /// unselected. A selected saved cell is marked Deleted and stays in _selectedAreas, so
        /// Update sends it with the flag. Removing it from _currentAreas makes the two counts
        /// differ, which HasChangeOnMap reports; a second click leaves it Deleted.
        /// </summary>
        private void OnMapMouseClicked(Coordinate coordinate)
        {
            var offlineMapArea = _allAreas.Find(area => MapFactory.ConvertOfflineMapAreaToEnvelope(area).Contains(coordinate.X, coordinate.Y));
            
            if (offlineMapArea == null)
                return;
            
            if (_selectedAreas.Contains(offlineMapArea))
            {
                if (offlineMapArea.IsNew || offlineMapArea.IsEmpty)
                {
                    offlineMapArea.IsNew = false;
                    offlineMapArea.IsEmpty = true;
                    _selectedAreas.Remove(offlineMapArea);
                }
                else
                {
                    offlineMapArea.Deleted = true;
                    if (_currentAreas.Contains(offlineMapArea))
                        _currentAreas.Remove(offlineMapArea);
                }
            }
            else
            {
                offlineMapArea.IsEmpty = false;
                offlineMapArea.IsNew = true;
                _selectedAreas.Add(offlineMapArea);
            }
            RefreshAreasOnMap();
            RaisePropertyChanged(() => HasChangeOnMap);
        }

        private void OnMapMouseDoubleClicked(Coordinate coordinate)
        {
            // Double-click toggles between the area-select tool and none. Through the
            // MapCustomTool setter, none falls back to Pan.
            this.MapCustomTool = this.MapCustomTool == null ? new SelectAreaTool() : null;
        }

        /// <summary>
        /// Creates five vector layers for empty, completed, not-completed, new and deleted areas,
        /// each with an empty geometry provider and its own outline and fill. They are added to
        /// MapLayers in this order.
        /// </summary>
        private void InitLayersOnMap()
        {
            _emptyAreasLayer = new VectorLayer("Empty - Gray")
            {
                DataSource = new GeometryProvider(new List<Polygon>()),
                Style = new VectorStyle
                {
                    Outline = new Pen(Color.FromArgb(80, Color.DarkGray), 0),
                    EnableOutline = true,
                    Fill = new SolidBrush(Color.Transparent)
                }
            };
            _newAreasLayer = new VectorLayer("New - Blue")
            {
                DataSource = new GeometryProvider(new List<Polygon>()),
                Style = new VectorStyle
                {
                    Outline = new Pen(Color.Blue, 1),
                    EnableOutline = true,
                    Fill = new SolidBrush(Color.FromArgb(50, 0, 0, 255))
                }
            };

            _completedAreasLayer = new VectorLayer("Completed - Green")
            {
                DataSource = new GeometryProvider(new List<Polygon>()),
                Style = new VectorStyle
                {
                    Outline = new Pen(Color.FromArgb(100, 34, 139, 34), 0),
                    EnableOutline = true,
                    Fill = new SolidBrush(Color.FromArgb(100, 34, 139, 34))
                }
            };
            _notCompletedAreasLayer = new VectorLayer("Not completed - Yellow")
            {
                DataSource = new GeometryProvider(new List<Polygon>()),
                Style = new VectorStyle
                {
                    Outline = new Pen(Color.FromArgb(100, 222, 216, 21), 0),
                    EnableOutline = true,
                    Fill = new SolidBrush(Color.FromArgb(70, 222, 216, 21))
                }
            };

            _deletedAreasLayer = new VectorLayer("Deleted - Red")
            {
                DataSource = new GeometryProvider(new List<Polygon>()),
                Style = new VectorStyle
                {
                    Outline = new Pen(Color.Red, 1),
                    EnableOutline = true,
                    Fill = new SolidBrush(Color.FromArgb(50, 255, 0, 0))
                }
            };

            MapLayers.Add(_emptyAreasLayer);
            MapLayers.Add(_completedAreasLayer);
            MapLayers.Add(_notCompletedAreasLayer);
            MapLayers.Add(_newAreasLayer);
            MapLayers.Add(_deletedAreasLayer);

            // This must come after the layers exist, because the setter loads areas and calls
            // RefreshAreasOnMap, which writes into every layer's data source.
            IsBaseLayerSelected = true;
        }

        /// <summary>
        /// The first use of a layer type creates the tile layer and moves the map to that layer's
        /// envelope. Later switches reuse the cached layer and keep the current extent.
        /// </summary>
        private void SetBackgroundLayer(MapLayerType layerType)
        {
            if (!_cachedLayers.ContainsKey(layerType))
            {
                var layer = MapFactory.GetOnlineTileLayer(layerType, 25832);

                _cachedLayers.Add(layerType, layer);
                this.MapExtent = layer.Envelope;
            }

            // MapBackgroundLayer raises no notification of its own, hence the explicit
            // RaisePropertyChanged call.
            this.MapBackgroundLayer = _cachedLayers[layerType];
            RaisePropertyChanged(() => MapBackgroundLayer);
        }

        /// <summary>
        /// Rebuilds the grid for _selectedMapType, fetches the saved areas and merges them by Id.
        /// For example, if the saved area with Id 7 matches grid cell 7, that slot in _allAreas is
        /// replaced by the saved object. A saved area with no matching Id stays only in
        /// _selectedAreas.
        /// </summary>
        private void LoadAreas()
        {
            _allAreas = MapFactory.CreateGridAreas(_selectedMapType);
            _selectedAreas = _offlineAreaRepo.GetList(_selectedMapType);
            // ToList gives an independent list, so later removals from either list do not affect
            // the other.
            _currentAreas = _selectedAreas.ToList();

            foreach (var selectedArea in _selectedAreas)
            {
                var index = _allAreas.FindIndex(p => p.Id == selectedArea.Id);
                if (index >= 0)
                {
                    _allAreas[index] = selectedArea;
                }
            }

            RaisePropertyChanged(() => HasChangeOnMap);
        }

        /// <summary>
        /// The empty layer is drawn from the whole grid, the other four from the selection. A new,
        /// uncompleted area therefore appears in both the new and not-completed layers. Deleted
        /// areas are left out of every layer except the deleted one.
        /// </summary>
        private void RefreshAreasOnMap()
        {
            ((GeometryProvider)_emptyAreasLayer.DataSource).Geometries = _allAreas.Where(p => p.IsEmpty && !p.Deleted).Select(p => MapFactory.ConvertOfflineMapAreaToGeometry(p)).ToList();
            ((GeometryProvider)_newAreasLayer.DataSource).Geometries = _selectedAreas.Where(p => p.IsNew && !p.Deleted).Select(p => MapFactory.ConvertOfflineMapAreaToGeometry(p)).ToList();
            ((GeometryProvider)_completedAreasLayer.DataSource).Geometries = _selectedAreas.Where(p => p.Completed && !p.Deleted).Select(p => MapFactory.ConvertOfflineMapAreaToGeometry(p)).ToList();
            ((GeometryProvider)_notCompletedAreasLayer.DataSource).Geometries = _selectedAreas.Where(p => !p.Completed && !p.Deleted).Select(p => MapFactory.ConvertOfflineMapAreaToGeometry(p)).ToList();
            ((GeometryProvider)_deletedAreasLayer.DataSource).Geometries = _selectedAreas.Where(p => p.Deleted).Select(p => MapFactory.ConvertOfflineMapAreaToGeometry(p)).ToList();

            // Removing and re-adding moves the new-areas layer to the end of MapLayers and raises
            // collection-changed events for the bound map.
            MapLayers.Remove(_newAreasLayer);
            MapLayers.Add(_newAreasLayer);
        }
        /// <summary>
        /// Does nothing when nothing is selected. Otherwise it saves the whole selection, including
        /// Deleted flags, and reloads so that flags and lists come back from the repository. It
        /// then publishes the update event through an aggregator resolved from the container.
        /// </summary>
        private void DoUpdateAreas()
        {
            if (_selectedAreas.Count == 0)
                return;

            _offlineAreaRepo.Update(_selectedAreas);
            LoadAreas();
            RaisePropertyChanged(() => HasChangeOnMap);
            RefreshAreasOnMap();

            Infrastructure.IoC.Container.Current.Resolve<IEventAggregator>().GetEvent<OfflineMapAreaUpdatedEvent>().Publish(true);
        }

        /// <summary>
        /// True when any selected area is new, or when the selected and loaded counts differ. For
        /// example, with 3 saved areas, clicking one marks it deleted and leaves _currentAreas with
        /// 2, so 3 versus 2 gives true. Drag-removing a saved area gives 2 versus 3.
        /// </summary>
        public bool HasChangeOnMap
        {
            get
            {
                return _selectedAreas.Any(p => p.IsNew) || (_selectedAreas.Count != _currentAreas.Count);
            }
        }

        public bool HasNoChangeOnMap { get { return !HasChangeOnMap; } }

        /// <summary>
        /// Throws away all unsaved changes by reloading the saved areas and redrawing the layers.
        /// </summary>
        private void DoCancel()
        {
            LoadAreas();
            RaisePropertyChanged(() => HasChangeOnMap);
            RefreshAreasOnMap();
        }
    }

    /// <summary>
    /// The tool set by a double-click. It shows a hand cursor and is enabled when created.
    /// </summary>
    public class SelectAreaTool : MapTool
    {
        public SelectAreaTool() : base("SelectArea", "A custom tool to quickly select areas on download offline map")
        {
            Cursor = System.Windows.Forms.Cursors.Hand;
            this.Enabled = true;
        }

        public override bool DoMouseWheel(Coordinate mapPosition, System.Windows.Forms.MouseEventArgs mouseEventArgs)
        {
            // Returns true for every wheel event and does nothing else.
            return true;
        }
    }
}
