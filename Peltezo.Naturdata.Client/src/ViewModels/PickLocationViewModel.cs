/*
 * Lets the user pick one grid area on a map. The constructor loads a background tile layer and
 * uses its envelope as the map extent. It then builds the area grid, lays the stored area records
 * over it and turns each area into a geometry kept in _allGeos. Three vector layers in MapLayers
 * draw empty, completed and selected areas. A map click finds the area under the click, stores its
 * bounding envelope in PickedEnvelope, sets HasPickedCoordinate and redraws the selected layer,
 * and the window commands then close the dialog with or without a true result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using NetTopologySuite.Geometries;
using Peltezo.Naturdata.Client.Infrastructure.Maps;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.Practices.Prism.Commands;
using SharpMap.Data.Providers;
using SharpMap.Layers;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class PickLocationViewModel: EditableObject
    {
        /// <summary>
        /// Supplies the stored area records that replace matching cells of the generated grid.
        /// </summary>
        protected readonly IOfflineMapAreaRepository _offlineAreaRepo;
        protected readonly IGeometryService _geometryService;

        private VectorLayer _emptyAreasLayer;
        private VectorLayer _completedAreasLayer;
        private VectorLayer _selectedAreasLayer;
        private ILayer _mapBackgroundLayer;
        private Envelope _mapExtent;
        private bool _hasPickedCoordinate;

        private ICommand _closeWindowCommand;
        private ICommand _goToLocationCommand;
        private ICommand _onMapMouseClickedCommand;

        /// <summary>
        /// Geometries of every area in the grid, including areas marked Deleted that neither area
        /// layer draws; clicks are matched against this list, so any of them can be picked.
        /// </summary>
        private readonly List<Geometry> _allGeos = new List<Geometry>();
        public ObservableCollection<ILayer> MapLayers { get; } = new ObservableCollection<ILayer>();

        public PickLocationViewModel(IOfflineMapAreaRepository offlineRegionRepo, IGeometryService geometryService)
        {
            _offlineAreaRepo = offlineRegionRepo;
            _geometryService = geometryService;

            // The initial map extent is the full envelope of the background layer.
            _mapBackgroundLayer = MapFactory.GetOnlineTileLayer(MapLayerType.BaseOnline, 25832);
            MapExtent = _mapBackgroundLayer.Envelope;

            InitAreas();
        }

        private void InitAreas()
        {
            // Start from the generated grid, then replace each cell whose Id matches a stored
            // record with that record, so its IsEmpty, Completed and Deleted flags apply; stored
            // records with no matching Id are dropped, and cells with no record keep their
            // generated values.
            var areas = MapFactory.CreateGridAreas(OfflineMapType.OrderOfGreatCrested);
            var allAreas = _offlineAreaRepo.GetList(OfflineMapType.OrderOfGreatCrested);
            foreach (var selectedArea in allAreas)
            {
                var idx = areas.FindIndex(p => p.Id == selectedArea.Id);
                if (idx >= 0)
                {
                    areas[idx] = selectedArea;
                }
            }
            areas.ForEach(area =>
            {
                var geo = MapFactory.ConvertOfflineMapAreaToGeometry(area);
                _allGeos.Add(geo);
            });

            InitAllLayersOnMap(areas);
        }

        private void DoOnMapMouseClickedCommand(Coordinate coordinate)
        {
            // Matches on each geometry's bounding envelope rather than its exact shape and takes
            // the first hit in grid order, so a click on an edge shared by two envelopes picks
            // whichever area comes first.
            var geo = _allGeos.Find(env => env.EnvelopeInternal.Intersects(coordinate));

            // A click outside every area leaves the previous pick and HasPickedCoordinate
            // unchanged.
            if (geo == null)
            {
                return;
            }
            
            // PickedEnvelope is a plain auto property and raises no change notification.
            PickedEnvelope = geo.EnvelopeInternal;
            HasPickedCoordinate = true;


            // The selected layer is reused: its provider's list is emptied and given only the
            // clicked geometry, so at most one area is highlighted.
            var geos = ((GeometryProvider) _selectedAreasLayer.DataSource).Geometries;
            geos.Clear();
            geos.Add(geo);

            // Removing and re-adding the same layer makes MapLayers raise collection change
            // events, so observers see a change even though the layer object is the same; the
            // layer also ends up last in the collection.
            MapLayers.Remove(_selectedAreasLayer);
            MapLayers.Add(_selectedAreasLayer);
        }

        /// <summary>
        /// Deleted areas go into neither area layer, an area that is both IsEmpty and Completed
        /// goes into both, and one that is neither is drawn by none though it stays clickable.
        /// </summary>
        private void InitAllLayersOnMap(List<OfflineMapArea> allAreas)
        {
            _emptyAreasLayer = new VectorLayer("Empty - Grey")
            {
                DataSource = new GeometryProvider((from p in allAreas where p.IsEmpty && !p.Deleted select MapFactory.ConvertOfflineMapAreaToGeometry(p)).ToList()),
                Style =
                {
                    Outline = new Pen(Color.FromArgb(80, Color.DarkGray), 0),
                    EnableOutline = true,
                    Fill = new SolidBrush(Color.Transparent)
                }
            };
            _completedAreasLayer = new VectorLayer("Completed - ")
            {
                DataSource = new GeometryProvider((from p in allAreas where p.Completed && !p.Deleted select MapFactory.ConvertOfflineMapAreaToGeometry(p)).ToList()),
                Style =
                {
                    Outline = new Pen(Color.FromArgb(100, Color.ForestGreen), 2),
                    EnableOutline = true,
                    Fill = new SolidBrush(Color.FromArgb(40, Color.ForestGreen))
                }
            };

            // Starts with no geometries; DoOnMapMouseClickedCommand fills it on the first
            // successful click.
            _selectedAreasLayer = new VectorLayer("Selectd - Blue")
            {
                DataSource = new GeometryProvider(new List<Geometry>()),
                Style =
                {
                    Outline = new Pen(Color.Blue, 2),
                    EnableOutline = true,
                    Fill = new SolidBrush(Color.Transparent),
                }
            };

            MapLayers.Add(_emptyAreasLayer);
            MapLayers.Add(_completedAreasLayer);
            MapLayers.Add(_selectedAreasLayer);
        }

        public ILayer MapBackgroundLayer
        {
            get { return _mapBackgroundLayer; }
            set
            {
                _mapBackgroundLayer = value;
                RaisePropertyChanged(() => MapBackgroundLayer);
            }
        }

        public Envelope MapExtent
        {
            get { return _mapExtent; }
            set
            {
                // Setting an equal envelope raises no notification.
                if (Equals(value, _mapExtent)) { return; }
                _mapExtent = value;
                RaisePropertyChanged(() => MapExtent);
            }
        }
        public Envelope PickedEnvelope { get; set; }

        public bool HasPickedCoordinate
        {
            get { return _hasPickedCoordinate; }
            set
            {
                _hasPickedCoordinate = value;
                RaisePropertyChanged(() => HasPickedCoordinate);
            }
        }

        public ICommand CloseWindowCommand
        {
            // Created on first access and then cached, so every binding shares one command
            // instance; the other two commands work the same way.
            get { return _closeWindowCommand ?? (_closeWindowCommand = new DelegateCommand<System.Windows.Window>(DoCloseWindowCommand)); }
        }

        private void DoCloseWindowCommand(System.Windows.Window window)
        {
            // A null window parameter is ignored.
            window?.Close();
        }

        public ICommand GoToLocationCommand
        {
            get { return _goToLocationCommand ?? (_goToLocationCommand = new DelegateCommand<System.Windows.Window>(DoGoToLocationCommand)); }
        }

        private void DoGoToLocationCommand(System.Windows.Window window)
        {
            // Unlike the close command, this expects a non-null window, and it sets a true
            // DialogResult before closing.
            window.DialogResult = true;
            window.Close();
        }

        public ICommand OnMapMouseClickedCommand
        {
            // The command parameter is the clicked map coordinate.
            get { return _onMapMouseClickedCommand ?? (_onMapMouseClickedCommand = new DelegateCommand<Coordinate>(DoOnMapMouseClickedCommand)); }
        }
    }
}
