/*
 * Holds the editable state of one location (its name, its WKT geometry and the main areas attached
 * to it) and keeps that state, a child map view model and the event aggregator in step. The
 * constructor builds a LocationGeometryViewModel that calls back into UpdateShapeData whenever a
 * shape is drawn, then fills the main-area choice list and loads name, chosen main area and
 * geometry from the supplied LocationStructure. A drawn shape is checked against the chosen main
 * area, the user's region and the related activity geometry, and a rejected shape clears ShapeWkt.
 * GetData returns a clone of the stored structure with the current edits merged in, and that
 * snapshot is published through LocationChangedEvent when the name changes and when a shape is
 * accepted.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.ViewModels.MainArea;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Peltezo.Naturdata.Domain.ApiContracts.MainAreas;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Client.Infrastructure;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Client.ViewModels
{

    public class LocationViewModel : EditableObject
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IGeometryService _geometryService;
        private readonly ILocationService _locationService;
        /// <summary>
        /// Source structure for the location. Name and shape edits are never written into it, since
        /// GetData works on a clone, but GetData and UpdateData create it when it is null and
        /// GetData assigns IDs to it when its ID is empty.
        /// </summary>
        private LocationStructure _locationData;
        /// <summary>
        /// Last SelectedSted captured in UpdateShapeData while template main areas are shown; it
        /// makes the name read-only and drives the UsageType 2 entry in GetData.
        /// </summary>
        private StedStructure _templateSted;
        /// <summary>
        /// Handed to the main area list dialog; this class never adds to it itself.
        /// </summary>
        private List<MainAreaItemDto> _userMainAreasInCache = new List<MainAreaItemDto>();

        private ActivityViewModel _activityView;
        /// <summary>
        /// Choice list for the user grouping main area; its first entry is always IdText.Empty(),
        /// which DoTestCommand and the failed coverage check fall back to.
        /// </summary>
        private ObservableCollection<IdText> _userCollectionMainAreas;
        private IdText _selectedUserCollectionMainArea;
        private ICommand _testCommand;
        private ICommand _addUserCollectionMainAreaCommand;

        /// <summary>
        /// All dependencies except container and userSettingsRepo are null-checked; locationData is
        /// dereferenced for its ID when GeometryView is built, so it must be non-null here even
        /// though BindData tolerates null.
        /// </summary>
        public LocationViewModel(IWindsorContainer container, IMetadata metadata, IRequestSecurityToken requestSecurityToken, IEventAggregator eventAggregator, IGeometryService geometryService, ILocationService locationService, IUserSettingsRepository userSettingsRepo, LocationStructure locationData)
        {
            if (requestSecurityToken == null)
            {
                throw new ArgumentNullException("requestSecurityToken");
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }

            if (geometryService == null)
            {
                throw new ArgumentNullException("geometryService");
            }

            if (locationService == null)
            {
                throw new ArgumentNullException("locationService");
            }

            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            // GeometryView must exist before BindData, because UpdateAllShapeData pushes layers
            // and the shape into it; UpdateShapeData is passed as the callback for shapes drawn on
            // the map.
            GeometryView = new LocationGeometryViewModel(container, geometryService, locationService, userSettingsRepo, UpdateShapeData, locationData.ID);

            _eventAggregator = eventAggregator;
            _geometryService = geometryService;
            _locationService = locationService;
            _locationData = locationData;

            // The list must be filled before BindData, which looks up the selected entry in it by
            // MainAreaId.
            BindUserCollectionMainAreas();

            BindData();
        }

        private void BindData()
        {
            if (_locationData == null)
            {
                return;
            }

            // Writes the backing field directly so loading does not run the Name setter, which
            // would publish change events.
            _name = _locationData.Name;

            // If there is no UsageType 1 entry, or its MainAreaId is not in the list, the
            // selection falls back to IdText.Empty().
            LocationMainAreaStructure userMainArea = _locationData.MainAreas.FirstOrDefault(p => p.UsageType == 1);
            _selectedUserCollectionMainArea = userMainArea != null ? _userCollectionMainAreas.FirstOrDefault(m => m.Id == userMainArea.MainAreaId) ?? IdText.Empty() : IdText.Empty();

            // Z coordinates are stripped on load as they are in UpdateShapeData, so both paths
            // store the same 2D form.
            ShapeWkt = _geometryService.RemoveZ(_locationData.ShapeWkt);

            UpdateAllShapeData();
        }

        /// <summary>
        /// Reuses the same ObservableCollection on refresh so bindings to UserCollectionMainAreas
        /// stay attached; the current selection field is not changed here.
        /// </summary>
        private void BindUserCollectionMainAreas()
        {
            if (_userCollectionMainAreas == null)
            {
                _userCollectionMainAreas = new ObservableCollection<IdText>();
            }
            else
            {
                _userCollectionMainAreas.Clear();
            }

            // Blank first entry lets the user choose no main area.
            _userCollectionMainAreas.Add(IdText.Empty());

            _locationService.GetUserCollectionMainAreaIdTexts().ForEach(p =>
            {
                _userCollectionMainAreas.Add(p);
            });
        }

        /// <summary>
        /// Only the ID fields and SRId of a brand-new location are written back into _locationData;
        /// all other edits go onto the returned clone.
        /// </summary>
        public LocationStructure GetData()
        {
            if (_locationData == null)
            {
                _locationData = new LocationStructure();
            }

            // A new location gets both IDs and the default coordinate system once; later calls see
            // the non-empty ID and keep them, so repeated calls return the same identity.
            if (_locationData.ID == Guid.Empty)
            {
                _locationData.ID = Guid.NewGuid();
                _locationData.ObjectId = Guid.NewGuid();
                _locationData.SRId = _geometryService.GetDefaultCoordinateSystemId();
            }

            // The name is trimmed, so "  Mose " becomes "Mose"; GeomType is derived again from the
            // current ShapeWkt on each call.
            var locationData = _locationData.Clone();
            locationData.Name = Name?.Trim();
            locationData.ShapeWkt = ShapeWkt;
            locationData.GeomType = (int)_geometryService.GetGeomType(ShapeWkt);

            if (IsUserGroupingMainAreaVisible)
            {
                // If the selected entry resolves to no main area, an existing UsageType 1 entry on
                // the clone is left as it is rather than removed.
                var selectedMainArea = _locationService.GetMainAreaById(_selectedUserCollectionMainArea.Id);

                var userMainArea = locationData.MainAreas.FirstOrDefault(p => p.UsageType == 1);
                if (selectedMainArea != null)
                {
                    if (userMainArea == null)
                    {
                        userMainArea = new LocationMainAreaStructure();
                        userMainArea.UsageType = 1; // User grouping main area
                        locationData.MainAreas.Add(userMainArea);
                    }

                    // The found entry is updated in place, so this method never adds a second
                    // UsageType 1 entry.
                    userMainArea.LocationId = locationData.Identifier;
                    userMainArea.MainAreaId = selectedMainArea.Id;
                    userMainArea.Name = selectedMainArea.Name;
                }
            }

            if (IsUserTemplateMainAreaVisible)
            {
                var templateMainArea = locationData.MainAreas.FirstOrDefault(p => p.UsageType == 2);
                // Only a sted captured from the map creates or updates the template entry; its
                // MainAreaId is set to 0 and only the sted's name is kept.
                if (_templateSted != null)
                {
                    if (templateMainArea == null)
                    {
                        templateMainArea = new LocationMainAreaStructure();
                        templateMainArea.UsageType = 2; // Template main area (tidsserie)
                        locationData.MainAreas.Add(templateMainArea);
                    }

                    templateMainArea.LocationId = locationData.Identifier;
                    templateMainArea.MainAreaId = 0;
                    templateMainArea.Name = _templateSted.Name;
                }
            }

            return locationData;
        }

        /// <summary>
        /// Only the name is taken from sted; the Name setter publishes change events when the value
        /// differs.
        /// </summary>
        public void UpdateData(StedStructure sted)
        {
            if (_locationData == null)
            {
                _locationData = new LocationStructure();
            }

            Name = sted.Name;
        }

        /// <summary>
        /// Setting it also sets GeometryView.IsEditable, so the map's edit state follows this view
        /// model.
        /// </summary>
        public override bool IsEditable
        {
            get { return base.IsEditable; }
            set
            {
                base.IsEditable = value;
                GeometryView.IsEditable = value; 
            }
        }

        public LocationGeometryViewModel GeometryView { get; }

        /// <summary>
        /// The name is also read-only once a template sted has been taken from the map while
        /// template main areas are shown, since the name then comes from that sted; UpdateShapeData
        /// raises the change notification for it.
        /// </summary>
        public bool IsNameReadOnly
        {
            get { return IsReadOnly || (IsUserTemplateMainAreaVisible && _templateSted != null); }
        }

        public bool IsFromActivity { get; set; }

        /// <summary>
        /// Null and the same instance are ignored; a new value reinitializes the map so it can show
        /// the activity's geometry.
        /// </summary>
        public ActivityViewModel ActivityView
        {
            get
            {
                return _activityView;
            }
            set
            {
                if (value == null || _activityView == value)
                {
                    return;
                }

                _activityView = value;

                ReInitMapGeometryView();
            }
        }

        public int FromActivityIdentifier
        {
            set
            {
                GeometryView.FromActivityIdentifier = value;
            }
        }

        public bool IsUserTemplateMainAreaVisible { get; set; }

        public bool IsUserGroupingMainAreaVisible { get; set; }

        public bool IsPointSupported
        {
            get
            {
                return GeometryView.IsPointSupported;
            }
            set
            {
                GeometryView.IsPointSupported = value;
            }
        }

        public bool IsLineSupported
        {
            get
            {
                return GeometryView.IsLineSupported;
            }
            set
            {
                GeometryView.IsLineSupported = value;
            }
        }

        public bool IsShapeSupported
        {
            get
            {
                return GeometryView.IsShapeSupported;
            }
            set
            {
                GeometryView.IsShapeSupported = value;
            }
        }

        public ObservableCollection<IdText> UserCollectionMainAreas
        {
            get { return _userCollectionMainAreas; }
        }

        /// <summary>
        /// Null and repeated values are ignored. When a shape already exists and a main area with a
        /// non-zero id is chosen, that main area must cover the shape; otherwise a message is shown
        /// and the choice is reset to the blank first entry.
        /// </summary>
        public IdText SelectedUserCollectionMainArea
        {
            get { return _selectedUserCollectionMainArea; }
            set
            {
                if (value == null || _selectedUserCollectionMainArea == value)
                {
                    return;
                }

                _selectedUserCollectionMainArea = value;

                RaisePropertyChanged(() => SelectedUserCollectionMainArea);

                int? selectedId = value?.Id;

                if (false == string.IsNullOrEmpty(ShapeWkt) && selectedId.HasValue && selectedId.Value != 0)
                {
                    MainAreaStructure mainArea = _locationService.GetMainAreaById(selectedId.Value);

                    if (false == _locationService.IsWithinMainArea(mainArea, ShapeWkt))
                    {
                        MessageBox.Show("Du kan ikke tilføje et hovedområde som ikke dækker det sted du allerede har opsat for aktiviteten.", "Fejl", MessageBoxButton.OK, MessageBoxImage.Hand);

                        // The reset is deferred on a 10 ms WinForms timer so it runs after this
                        // setter has returned rather than inside it; the handler stops the timer
                        // first so it fires only once.
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                        timer.Interval = 10;
                        timer.Tick += (sender, args) =>
                        {
                            timer.Stop();

                            // Goes through this setter again, raising change notification for the
                            // first entry.
                            SelectedUserCollectionMainArea = _userCollectionMainAreas.First();
                        };
                        timer.Start();

                        return;
                    }
                }

                // Reached only when the choice is accepted; redraws the main-area layers and the
                // current shape.
                UpdateAllShapeData();
            }
        }

        public ICommand TestCommand
        {
            get
            {
                return _testCommand ?? (_testCommand = new DelegateCommand(DoTestCommand));
            }
        }

        private void DoTestCommand()
        {
            SelectedUserCollectionMainArea = _userCollectionMainAreas.First();
        }

        public ICommand AddUseCollectionrMainAreaCommand
        {
            get
            {
                return _addUserCollectionMainAreaCommand ?? (_addUserCollectionMainAreaCommand = new DelegateCommand(DoAddUserCollectionMainArea));
            }
        }

        /// <summary>
        /// Opens the main area list as a modal dialog through the global container; ShowDialog
        /// blocks until it closes, and the choice list is then rebuilt so areas added in the dialog
        /// appear.
        /// </summary>
        private void DoAddUserCollectionMainArea()
        {
            var viewModel = IoC.Container.Current.Resolve<MainAreaListViewModel>();
            var view = IoC.Container.Current.Resolve<IView<MainAreaListViewModel>>();

            viewModel.UserMainAreasInCache = _userMainAreasInCache;
            view.SetContext(viewModel);
            view.ShowDialog();

            BindUserCollectionMainAreas();
        }

        private string _name;
        /// <summary>
        /// Equal values return early, so no events fire for an unchanged name.
        /// LocationNameChangedEvent is sent only when IsFromActivity; LocationChangedEvent always
        /// carries a fresh GetData snapshot, which may assign IDs to a new location.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value == _name)
                {
                    return;
                }

                _name = value;

                RaisePropertyChanged(() => Name);
                RaisePropertyChanged(() => TemplateName);

                if (IsFromActivity)
                {
                    _eventAggregator.GetEvent<LocationNameChangedEvent>().Publish(Name);
                }

                _eventAggregator.GetEvent<LocationChangedEvent>().Publish(GetData());
            }
        }

        /// <summary>
        /// Prefers the sted currently selected on the map, then the stored UsageType 2 entry; a
        /// selected sted named Mose gives "(Tidsserie: Mose)". Empty when template main areas are
        /// hidden or neither source exists.
        /// </summary>
        public string TemplateName
        {
            get
            {
                if (IsUserTemplateMainAreaVisible)
                {
                    if (GeometryView.SelectedSted != null)
                    {
                        return string.Format("(Tidsserie: {0})", GeometryView.SelectedSted.Name);
                    }

                    // Tidsserie name when editing an activity
                    var userMainArea = _locationData.MainAreas.FirstOrDefault(p => p.UsageType == 2);
                    if (userMainArea != null)
                    {
                        return string.Format("(Tidsserie: {0})", userMainArea.Name);
                    }
                }

                return string.Empty;
            }
        }

        public string ShapeWkt { get; private set; }

        public int? ActivityId { get; private set; }

        /// <summary>
        /// Only null or empty values count as missing, so a name of spaces counts as filled.
        /// </summary>
        public bool IsConsideredAsCompleted
        {
            get
            {
                return !String.IsNullOrEmpty(Name) && !String.IsNullOrEmpty(ShapeWkt);
            }
        }

        /// <summary>
        /// Returns early when nothing is selected; otherwise hands the looked-up main area to the
        /// map layers and redraws ShapeWkt with the extent flag false.
        /// </summary>
        private void UpdateAllShapeData()
        {
            if (_selectedUserCollectionMainArea == null)
            {
                return;
            }

            MainAreaStructure mainArea = _locationService.GetMainAreaById(_selectedUserCollectionMainArea.Id);
            GeometryView.SetUserMainAreasLayers(mainArea);

            GeometryView.SetShapeWkt(ShapeWkt, false);
        }

        /// <summary>
        /// An existing shape is redrawn with the extent flag set; with no shape, a location that is
        /// not the activity's own moves the map to the activity's shape instead.
        /// </summary>
        private void ReInitMapGeometryView()
        {
            // First check to see if is editing an existing location
            if (false == string.IsNullOrEmpty(ShapeWkt))
            {
                GeometryView.SetShapeWkt(ShapeWkt, true);
            }
            else
            {
                if (false == IsFromActivity)
                {
                    // The null-conditional gives null when no activity view is set, which the
                    // empty check below treats as no shape.
                    var activityShapeWkt = _activityView?.LocationView.GetData().ShapeWkt;

                    if (false == string.IsNullOrEmpty(activityShapeWkt))
                    {
                        GeometryView.MoveMapToShapeWkt(activityShapeWkt);
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: the main-area check runs first and clears the shape on failure; then the
        /// shape is stored and the sted taken over, and ValidateLocationGeometry may clear the
        /// shape again. Every path ends by sending ShapeWkt back to GeometryView so the map shows
        /// what was kept.
        /// </summary>
        private void UpdateShapeData(string shapeWkt, bool isUpdateExtent)
        {
            var mainArea = _locationService.GetMainAreaById(_selectedUserCollectionMainArea.Id);

            if (mainArea != null && !_locationService.IsWithinMainArea(mainArea, shapeWkt))
            {
                ShapeWkt = string.Empty;
                MessageBox.Show("Geometrien skal tegnes indenfor hovedområdet", "Fejl", MessageBoxButton.OK, MessageBoxImage.Hand);

                GeometryView.SetShapeWkt(ShapeWkt, isUpdateExtent);

                return;
            }

            ShapeWkt = _geometryService.RemoveZ(shapeWkt);

            if (IsUserTemplateMainAreaVisible)
            {
                _templateSted = GeometryView.SelectedSted;
            }

            // Taking the sted's name goes through the Name setter, so its change events are
            // published before validation has run.
            if (GeometryView.SelectedSted != null)
            {
                Name = GeometryView.SelectedSted.Name;
                ActivityId = GeometryView.SelectedSted.ActivityId;
            }

            RaisePropertyChanged(() => TemplateName);
            RaisePropertyChanged(() => IsNameReadOnly);

            // Validation is given the raw argument, not the Z-stripped ShapeWkt.
            if (!ValidateLocationGeometry(shapeWkt))
            {
                ShapeWkt = string.Empty;
            }

            GeometryView.SetShapeWkt(ShapeWkt, isUpdateExtent);
        }

        public bool NeedValidateShape { get; set; }

        /// <summary>
        /// When set, a shape outside it only triggers an informational message and is still
        /// accepted.
        /// </summary>
        public string ValidatingShapeWkt { get; set; }

        public int ActivityStatusCode
        {
            get
            {
                return GeometryView.ActivityStatusCode;
            }
            set
            {
                GeometryView.ActivityStatusCode = value;
            }
        }

        /// <summary>
        /// Hard checks run in order and the first failure shows its message and returns false,
        /// leaving the caller to clear ShapeWkt: the user's region first, then either every sub
        /// location inside this activity shape (when IsFromActivity) or this shape inside the
        /// activity's shape.
        /// </summary>
        private bool ValidateLocationGeometry(string shapeWkt)
        {
            RegionStructure region = _locationService.GetRegionByUserAuthorityId();
            if (region != null && !_locationService.IsWithinArea(shapeWkt, region.ShapeWkt))
            {
                MessageBox.Show("Advarsel: Punktet du har sat er udenfor kommunens grænser", "Fejl", MessageBoxButton.OK, MessageBoxImage.Hand);

                return false;
            }

            if (IsFromActivity)
            {
                // Collects every non-empty shape of the sub activities' locations; the activity
                // shape fails if any one of them is not inside it. ActivityView must be set on
                // this path.
                var locations = ActivityView.SubActivityViews.SelectMany(ms => ms.Subs.Select(s => s.LocationView.GetData().ShapeWkt))
                    .Where(p => false == string.IsNullOrEmpty(p))
                    .ToList();

                if (locations.Any(ss => !_locationService.IsWithinArea(ss, shapeWkt)))
                {
                    MessageBox.Show("Dine dokumentfelter skal være indenfor aktivitetens geometri.", "Fejl", MessageBoxButton.OK, MessageBoxImage.Hand);

                    return false;
                }
            }
            else
            {
                var activityShapeWkt = ActivityView?.LocationView.GetData().ShapeWkt;

                if (false == string.IsNullOrEmpty(activityShapeWkt) && false == _locationService.IsWithinArea(shapeWkt, activityShapeWkt))
                {
                    MessageBox.Show("Dit dokumentfelt må ikke være udenfor aktivitetens geometri.", "Fejl", MessageBoxButton.OK, MessageBoxImage.Hand);

                    return false;
                }
            }

            // Soft check: the message is shown but validation still succeeds.
            if (false == string.IsNullOrEmpty(ValidatingShapeWkt) && !_locationService.IsWithinArea(shapeWkt, ValidatingShapeWkt))
            {
                MessageBox.Show("Info: punktet du har sat er udenfor aktivitetens omkreds. Tryk OK for at fortsætte.", "Obs!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            // ShapeWkt already holds the new Z-stripped shape here, so the published snapshot
            // includes it.
            _eventAggregator.GetEvent<LocationChangedEvent>().Publish(GetData());

            return true;
        }

        /// <summary>
        /// Only the geometry view model is disposed.
        /// </summary>
        public void Dispose()
        {
            GeometryView.Dispose();
        }

    }

}
