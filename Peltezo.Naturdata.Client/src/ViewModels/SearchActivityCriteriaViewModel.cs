/*
 * Keeps the state of an activity search form and turns it into a SearchCriterionStructure for a
 * query. Lookup lists for programs, authorities, statuses, nature types and purposes are loaded
 * from the injected repositories the first time they are read, then cached. Choosing a program
 * rebuilds the activity type list. Choosing an authority reloads main areas and inventors and
 * clears the selections that depend on it. Date setters snap values to the start or end of a day,
 * and SearchCriterion reads every current selection at the moment it is called and maps the ones
 * that are set into id lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    /// <summary>
    /// Change notification comes from the NotificationObject base. Each setter compares against the
    /// backing field first, so assigning the current value raises nothing.
    /// </summary>
    public class SearchActivityCriteriaViewModel : NotificationObject, ISearchActivityCriteriaViewModel
    {
        private readonly IAuthorityRepository _authorityRepository;
        private readonly INatureTypeRepository _natureRepository;
        private readonly IProgramRepository _programRepository;
        private readonly IInventorRepository _inventorRepository;
        private readonly IStatusRepository _statusRepository;
        private readonly IPurposeRepository _purposeRepository;
        private readonly IMainAreaRepository _mainAreaRepository;
        /// <summary>
        /// Flat list of every program, with both top-level entries and children. It is filled once
        /// through AllPrograms and shared by Programs and SelectedProgram.
        /// </summary>
        private List<ProgramStructure> _allprograms;
        private ObservableCollection<ProgramStructure> _programs;
        private ProgramStructure _selectedProgram;
        private ProgramStructure _selectedActivityType;
        private ObservableCollection<ProgramStructure> _activityTypes;
        private ObservableCollection<InventorStructure> _inventors;
        private ObservableCollection<AuthorityStructure> _authorities;
        private ObservableCollection<IdTextItemModel> _statuses;
        private ObservableCollection<NatureTypeStructure> _natureTypes;
        private ObservableCollection<IdText> _mainAreas;
        private IdText _selectedMainArea;
        private string _withInLocation;
        private string _journalIdentifier;
        private int? _activityId;
        private bool _isUncleanSted;
        private bool _isMissingStation;
        private bool _hasDocuments;
        private InventorStructure _selectedInventor;
        private RegistrationStructure _selectedRegistration;
        private ObservableCollection<SpeciesStructure> _selectedSpeciesList;
        private AuthorityStructure _selectedAuthority;
        private IdTextItemModel _selectedStatus;
        private NatureTypeStructure _selectedNatureType;
        private string _searchText;
        private DateTime? _fromDate;
        private DateTime? _toDate;
        private string _locationName;
        private StedStructure _selectedLocation;
        private int? _selectedPurposeId;
        private ObservableCollection<IdTextItemModel> _purposeItems;
        private string _selectedALTypeNames;

        /// <summary>
        /// All seven repositories are required. A null argument throws ArgumentNullException before
        /// any field is assigned.
        /// </summary>
        public SearchActivityCriteriaViewModel(IAuthorityRepository authorityRepository, INatureTypeRepository natureRepository, IProgramRepository programRepository, IInventorRepository inventorRepository, IStatusRepository statusRepository, IPurposeRepository purposeRepository, IMainAreaRepository mainAreaRepository)
        {
            if (authorityRepository == null)
                throw new ArgumentNullException("authorityRepository");
            if (natureRepository == null)
                throw new ArgumentNullException("natureRepository");
            if (programRepository == null)
                throw new ArgumentNullException("programRepository");
            if (inventorRepository == null)
                throw new ArgumentNullException("inventorRepository");
            if (statusRepository == null)
                throw new ArgumentNullException("statusRepository");
            if (purposeRepository == null)
                throw new ArgumentNullException("purposeRepository");
            if (mainAreaRepository == null)
                throw new ArgumentNullException("mainAreaRepository");
            _authorityRepository = authorityRepository;
            _natureRepository = natureRepository;
            _programRepository = programRepository;
            _inventorRepository = inventorRepository;
            _statusRepository = statusRepository;
            _mainAreaRepository = mainAreaRepository;
            _purposeRepository = purposeRepository;
            // This goes through the ToDate setter, so the initial value is the end of today
            // (23:59:59), not midnight.
            ToDate = DateTime.Today;
        }

        /// <summary>
        /// These index lists have no change notification and are changed in place by callers. Call
        /// RefreshUI afterwards so the Display properties are re-read. SearchCriterion hands these
        /// same list objects to the criterion.
        /// </summary>
        public List<string> BiologicalStatusIndexes { get; set; } = new List<string>();

        public List<string> SpeciesIndexes { get; set; } = new List<string>();

        public List<string> StructuralIndexes { get; set; } = new List<string>();

        /// <summary>
        /// Loads programs from the repository on first use and caches them. If GetAll returns null,
        /// the cache stays empty and the repository is asked again on the next read.
        /// </summary>
        private IEnumerable<ProgramStructure> AllPrograms => _allprograms ?? (_allprograms = _programRepository.GetAll());

        public ObservableCollection<ProgramStructure> Programs
        {
            // Only root programs (ParentId 0) appear here, ordered by SortOrder. The collection is
            // built once, and later reads return the same instance.
            get { return _programs ?? (_programs = new ObservableCollection<ProgramStructure>(AllPrograms.Where(x => x.ParentId == 0).OrderBy(x => x.SortOrder))); }
            set
            {
                if (value == _programs)
                    return;
                _programs = value;
                RaisePropertyChanged(() => Programs);
            }
        }

        public ProgramStructure SelectedProgram
        {
            get { return _selectedProgram; }
            set
            {
                if (value == _selectedProgram)
                    return;
                _selectedProgram = value;
                RaisePropertyChanged(() => SelectedProgram);

                // A program whose Identifier is 0 is handled like null, so activity types are
                // cleared.
                if (value != null && value.Identifier != 0)
                {
                    // Takes the direct children of the chosen program, sorted by SortOrder. Each
                    // child's own children that have HasStation set are then spliced in right
                    // after it.
                    var all = AllPrograms.Where(x => x.ParentId == value.Identifier).OrderBy(x => x.SortOrder).ToList();

                    // Count is re-read on every pass because the list grows. Jumping i past the
                    // inserted items keeps grandchildren from being expanded again. Example:
                    // children A and B, where A has station children A1 and A2. At i=0 the loop
                    // inserts A1 and A2 at index 1 and sets i to 2. The increment moves i to 3,
                    // which is B, giving A, A1, A2, B. Grandchildren keep repository order,
                    // because they are not sorted.
                    for (int i = 0; i < all.Count; i++)
                    {
                        ProgramStructure child = all[i];
                        var items = AllPrograms.Where(x => x.HasStation && x.ParentId == child.Identifier).ToList();
                        if (items.Count > 0)
                        {
                            all.InsertRange(i + 1, items);
                            i += items.Count;
                        }
                    }

                    // A new collection replaces the old one. The first entry, which is always a
                    // direct child, is selected automatically. An empty list leaves the previous
                    // SelectedActivityType in place.
                    ActivityTypes = new ObservableCollection<ProgramStructure>(all);
                    if (ActivityTypes.Count > 0)
                        SelectedActivityType = ActivityTypes.First();
                }
                else
                {
                    ActivityTypes = new ObservableCollection<ProgramStructure>();
                    SelectedActivityType = null;
                }
            }
        }

        public ProgramStructure SelectedActivityType
        {
            get { return _selectedActivityType; }
            set
            {
                if (value == _selectedActivityType)
                    return;
                _selectedActivityType = value;
                RaisePropertyChanged(() => SelectedActivityType);
            }
        }

        public ObservableCollection<ProgramStructure> ActivityTypes
        {
            get { return _activityTypes; }
            set
            {
                if (value == _activityTypes)
                    return;
                _activityTypes = value;
                RaisePropertyChanged(() => ActivityTypes);
            }
        }

        /// <summary>
        /// Empty until an authority is chosen. The SelectedAuthority setter replaces it with that
        /// authority's inventors.
        /// </summary>
        public ObservableCollection<InventorStructure> Inventors { get { return _inventors ?? (_inventors = new ObservableCollection<InventorStructure>()); }
            set
            {
                if (value == _inventors)
                    return;
                _inventors = value;
                RaisePropertyChanged(() => Inventors);
            }
        }

        public ObservableCollection<AuthorityStructure> Authorities
        {
            get
            {
                // The repository call runs on every read. Only the first result fills the cache,
                // and later results are discarded.
                var list = _authorityRepository.GetWritableAccessList();
                return _authorities ?? (_authorities = new ObservableCollection<AuthorityStructure>(list));
            }
            set
            {
                if (value == _authorities)
                    return;
                _authorities = value;
                RaisePropertyChanged(() => Authorities);
            }
        }

        public ObservableCollection<IdTextItemModel> Statuses
        {
            get
            {
                // Rebuilt when null or empty, so an empty repository result is fetched again on
                // the next read.
                if (_statuses == null || _statuses.Count == 0)
                {
                    var all = _statusRepository.GetAll().Select(x =>
                    {
                        var item = new IdTextItemModel { Id = x.Id, Text = x.Name };
                        // Only the status with Id 20 shows both names. For example, Name "X" and
                        // AlternativeName "Y" display as "X / Y".
                        if (x.Id == 20)
                            item.Text = x.Name + " / " + x.AlternativeName;
                        return item;
                    });
                    // The Select is lazy, so the repository query and the mapping run here, when
                    // the collection constructor enumerates it.
                    _statuses = new ObservableCollection<IdTextItemModel>(all);
                }
                return _statuses;
            }
            set
            {
                if (value == _statuses)
                    return;
                _statuses = value;
                RaisePropertyChanged(() => Statuses);
            }
        }

        public ObservableCollection<NatureTypeStructure> NatureTypes
        {
            get
            {
                if (_natureTypes == null)
                {
                    // Groups by Id to drop duplicate entries, keeping the first of each, then
                    // sorts by DisplayName.
                    List<NatureTypeStructure> natureTypes = _natureRepository.GetAll()
                        .GroupBy(p => p.Id).Select(p => p.First()).OrderBy(p => p.DisplayName).ToList();
                    _natureTypes = new ObservableCollection<NatureTypeStructure>(natureTypes);
                }
                return _natureTypes;
            }
            set
            {
                if (value == _natureTypes)
                    return;
                _natureTypes = value;
                RaisePropertyChanged(() => NatureTypes);
            }
        }

        /// <summary>
        /// Has no setter. The SelectedAuthority setter replaces the backing field and raises the
        /// notification itself. It is null until an authority has been assigned.
        /// </summary>
        public ObservableCollection<IdText> MainAreas => _mainAreas;

        public IdText SelectedMainArea
        {
            get { return _selectedMainArea; }
            set
            {
                if (value == _selectedMainArea)
                    return;
                _selectedMainArea = value;
                RaisePropertyChanged(() => SelectedMainArea);
            }
        }

        /// <summary>
        /// Same condition as IsInventorEnabled: an authority is selected and its Id is non-zero.
        /// The SelectedAuthority setter notifies it.
        /// </summary>
        public bool IsMainAreaEnabled
        {
            get { return SelectedAuthority != null && SelectedAuthority.Id != 0; }
        }

        public string WithInLocation
        {
            get { return _withInLocation; }
            set
            {
                if (value == _withInLocation) return;
                _withInLocation = value;
                RaisePropertyChanged(() => WithInLocation);
            }
        }

        public string JournalIdentifier
        {
            get { return _journalIdentifier; }
            set
            {
                if (value == _journalIdentifier) return;
                _journalIdentifier = value;
                RaisePropertyChanged(() => JournalIdentifier);
            }
        }

        public int? ActivityId
        {
            get { return _activityId; }
            set
            {
                if (value == _activityId) return;
                _activityId = value;
                RaisePropertyChanged(() => ActivityId);
            }
        }

        public bool IsUncleanSted
        {
            get { return _isUncleanSted; }
            set
            {
                if (value == _isUncleanSted) return;
                _isUncleanSted = value;
                RaisePropertyChanged(() => IsUncleanSted);
            }
        }

        public bool IsMissingStation
        {
            get { return _isMissingStation; }
            set
            {
                if (value == _isMissingStation) return;
                _isMissingStation = value;
                RaisePropertyChanged(() => IsMissingStation);
            }
        }

        public bool HasDocuments
        {
            get { return _hasDocuments; }
            set
            {
                if (value == _hasDocuments) return;
                _hasDocuments = value;
                RaisePropertyChanged(() => HasDocuments);
            }
        }

        /// <summary>
        /// Reads the field directly. This gives the same result as going through SelectedAuthority.
        /// </summary>
        public bool IsInventorEnabled => _selectedAuthority != null && _selectedAuthority.Id != 0;

        public InventorStructure SelectedInventor
        {
            get { return _selectedInventor; }
            set
            {
                if (value == _selectedInventor)
                    return;
                _selectedInventor = value;
                // Uses a string name, so it must be updated by hand if the property is renamed.
                RaisePropertyChanged("SelectedInventor");
            }
        }

        public RegistrationStructure SelectedRegistration
        {
            get { return _selectedRegistration; }
            set
            {
                if (value == _selectedRegistration)
                    return;
                _selectedRegistration = value;
                RaisePropertyChanged("SelectedRegistration");
            }
        }

        /// <summary>
        /// Created empty on first read, so SearchCriterion can count it without a null check.
        /// </summary>
        public ObservableCollection<SpeciesStructure> SelectedSpeciesList { get { return _selectedSpeciesList ?? (_selectedSpeciesList = new ObservableCollection<SpeciesStructure>()); }
            set
            {
                if (value == _selectedSpeciesList)
                    return;
                _selectedSpeciesList = value;
                RaisePropertyChanged(() => SelectedSpeciesList);
            }
        }

        public AuthorityStructure SelectedAuthority
        {
            get { return _selectedAuthority; }
            set
            {
                if (value == _selectedAuthority)
                    return;
                _selectedAuthority = value;

                // The repository is also queried when the authority's Id is 0. Only a null
                // authority gives an empty list without a query.
                List<IdText> mainAreas = _selectedAuthority != null ? _mainAreaRepository.GetIdTextsByAuthorityId(_selectedAuthority.Id) : new List<IdText>();
                _mainAreas = new ObservableCollection<IdText>(mainAreas.OrderBy(p => p.Text));
                RaisePropertyChanged(() => MainAreas);

                // Main area and location are cleared because they belong to the previous
                // authority. Clearing the location does not reset ActivityId.
                SelectedMainArea = null;
                SelectedLocation = null;
                Inventors = _selectedAuthority != null ? new ObservableCollection<InventorStructure>(_inventorRepository.GetByAuthorityId(SelectedAuthority.Id)) : new ObservableCollection<InventorStructure>();

                // The computed flags are raised after the lists are replaced, and
                // SelectedAuthority is raised last. Listeners therefore see main areas, inventors
                // and enabled states already matching the new authority.
                RaisePropertyChanged(() => IsMainAreaEnabled);
                RaisePropertyChanged(() => IsLocationEnabled);
                RaisePropertyChanged(() => IsInventorEnabled);
                RaisePropertyChanged(() => SelectedAuthority);
            }
        }

        public IdTextItemModel SelectedStatus
        {
            get { return _selectedStatus; }
            set
            {
                if (value == _selectedStatus)
                    return;
                _selectedStatus = value;
                RaisePropertyChanged(() => SelectedStatus);
            }
        }

        public NatureTypeStructure SelectedNatureType
        {
            get { return _selectedNatureType; }
            set
            {
                if (value == _selectedNatureType)
                    return;
                _selectedNatureType = value;
                RaisePropertyChanged(() => SelectedNatureType);
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // There is no equality check, so every assignment raises a notification, even with
                // an unchanged value.
                _searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }

        public DateTime? FromDate
        {
            get { return _fromDate; }
            set
            {
                // The equality check runs on the raw value, before clamping and truncation. A
                // different time on the same day therefore still passes through.
                if (value == _fromDate)
                    return;
                // Future dates are clamped to today. Any time part is then dropped, so a value of
                // day D at 14:30 is stored as D 00:00:00.
                if (value > DateTime.Today)
                    value = DateTime.Today;
                _fromDate = value;
                if (value != null)
                    _fromDate = new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, 0, 0, 0);

                // Keeps the range ordered by moving ToDate forward. The ToDate setter then extends
                // it to 23:59:59 of that day. For example, with ToDate at D 23:59:59, setting
                // FromDate to D+3 makes ToDate D+3 23:59:59.
                if (ToDate != null && ToDate < _fromDate)
                    ToDate = _fromDate;

                RaisePropertyChanged(() => FromDate);
            }
        }

        public DateTime? ToDate
        {
            get { return _toDate; }
            set
            {
                if (value == _toDate)
                    return;

                // Unlike FromDate, this value is neither clamped to today nor checked against
                // FromDate. An end date before the start date is stored as given.
                _toDate = value;
                // Any time part is replaced with 23:59:59, so the whole day is included in the
                // period.
                if (value != null)
                    _toDate = new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, 23, 59, 59);

                RaisePropertyChanged(() => ToDate);
            }
        }

        public string LocationName
        {
            get { return _locationName; }
            set
            {
                if (value == _locationName) return;
                _locationName = value;
                RaisePropertyChanged(() => LocationName);
            }
        }

        public bool IsLocationEnabled
        {
            // Reads the logged-in user from ApplicationContext.Current on every evaluation. It is
            // true only when the chosen authority's Id equals that user's MunicipalityID.
            get { return SelectedAuthority != null && SelectedAuthority.Id == ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID; }
        }

        public StedStructure SelectedLocation
        {
            get { return _selectedLocation; }
            set
            {
                if (value == _selectedLocation) return;
                _selectedLocation = value;
                RaisePropertyChanged(() => IsLocationEnabled);
                RaisePropertyChanged(() => SelectedLocation);

                // A location with a positive ActivityId overwrites the ActivityId criterion. A
                // null location, or an ActivityId of 0 or less, leaves the current value
                // unchanged.
                if (_selectedLocation != null && _selectedLocation.ActivityId > 0)
                    ActivityId = _selectedLocation.ActivityId;
            }
        }

        public List<int> FilteredGeomTypes
        {
            // Returns a new list on each read, so changes made by a caller are not kept.
            get { return new List<int> { 1, 2, 3 }; }
        }

        public int Page { get; set; }
        public int PageSize { get; set; }

        public string DisplayBiologicalStatusIndexes
        {
            get
            {
                // Shows a fixed placeholder text when no index is set. Otherwise the values are
                // joined with commas inside braces, so ["a","b"] becomes "{a,b}". The two other
                // Display properties follow the same pattern.
                if (BiologicalStatusIndexes.Count == 0) return "{Ikke sat}";
                return "{" + string.Join(",", BiologicalStatusIndexes) + "}";
            }
        }

        public string DisplaySpeciesIndexes
        {
            get
            {
                if (SpeciesIndexes.Count == 0) return "{Ikke sat}";
                return "{" + string.Join(",", SpeciesIndexes) + "}";
            }
        }

        public string DisplayStructuralIndexes
        {
            get
            {
                if (StructuralIndexes.Count == 0) return "{Ikke sat}";
                return "{" + string.Join(",", StructuralIndexes) + "}";
            }
        }


        public int? SelectedPurposeId
        {
            get { return _selectedPurposeId; }
            set
            {
                if (value == _selectedPurposeId) return;
                _selectedPurposeId = value;
                RaisePropertyChanged(() => SelectedPurposeId);
            }
        }

        public ObservableCollection<IdTextItemModel> PurposeItems
        {
            // Purposes are mapped to IdTextItemModel on first read and cached afterwards.
            get { return _purposeItems ?? (_purposeItems = new ObservableCollection<IdTextItemModel>(_purposeRepository.GetAll().Select(p => new IdTextItemModel { Id = p.Id, Text = p.Name }))); }
            set
            {
                if (value == _purposeItems) return;
                _purposeItems = value;
                RaisePropertyChanged(() => PurposeItems);
            }
        }

        /// <summary>
        /// May be null. SearchCriterion substitutes an empty list in that case.
        /// </summary>
        public List<int> ALTypeIds { get; set; }

        public string SelectedALTypeNames
        {
            get { return _selectedALTypeNames; }
            set
            {
                if (value == _selectedALTypeNames) return;
                _selectedALTypeNames = value;
                RaisePropertyChanged(() => SelectedALTypeNames);
            }
        }


        /// <summary>
        /// The Display properties are computed, and the index lists and SelectedALTypeNames can
        /// change without their setters running. Call this after such changes so bound views
        /// re-read them.
        /// </summary>
        public void RefreshUI()
        {
            RaisePropertyChanged(() => DisplayBiologicalStatusIndexes);
            RaisePropertyChanged(() => DisplaySpeciesIndexes);
            RaisePropertyChanged(() => DisplayStructuralIndexes);
            RaisePropertyChanged(() => SelectedALTypeNames);
        }

        public SearchCriterionStructure SearchCriterion
        {
            get
            {
                // A new criterion is built on every read from the current state. Page and PageSize
                // are copied as set by the caller. The date period is always filled, even when
                // both dates are null.
                var searchCriteria = new SearchCriterionStructure
                {
                    SearchText = SearchText,
                    Page = Page,
                    PageSize = PageSize,
                    JournalIdentifier = JournalIdentifier,
                    WithInLocation = WithInLocation,
                    IsUncleanSted = IsUncleanSted,
                    IsMissingStation = IsMissingStation,
                    HasDocuments = HasDocuments,
                    SearchPeriod = new SearchPeriodStructure { FromDateTime = FromDate, ToDateTime = ToDate }
                };

                // Left unset when null or empty, so an empty text box does not add a location
                // filter.
                if (!string.IsNullOrEmpty(LocationName))
                    searchCriteria.LocationName = LocationName;

                // Always an empty list at minimum, even when no main area is chosen.
                searchCriteria.MainAreaIds = new List<int>();

                // A null ActivityId is sent as 0.
                searchCriteria.ActivityId = ActivityId.HasValue ? ActivityId.Value : 0;

                // For the single-choice filters, an Id of 0 counts as no selection, and the
                // matching id list is not assigned.
                if (SelectedAuthority != null && SelectedAuthority.Id != 0)
                    searchCriteria.AuthorityIds = new List<int> { SelectedAuthority.Id };

                if (SelectedInventor != null && SelectedInventor.Identifier != 0)
                    searchCriteria.InventorIds = new List<int> { SelectedInventor.Identifier };

                if (SelectedSpeciesList != null && SelectedSpeciesList.Count > 0)
                    searchCriteria.SpeciesIds = SelectedSpeciesList.Select(p => p.Id).ToList();

                // Unlike the other filters, there is no zero-Identifier check here, so any
                // selected activity type is sent.
                if (SelectedActivityType != null)
                    searchCriteria.ProgramIds = new List<int> { SelectedActivityType.Identifier };

                if (SelectedNatureType != null && SelectedNatureType.Id != 0)
                    searchCriteria.NaturalTypeIds = new List<int> { SelectedNatureType.Id };

                if (SelectedStatus != null && SelectedStatus.Id != 0)
                    searchCriteria.StatusIds = new List<int> { SelectedStatus.Id };

                // Both a null purpose and a purpose id of 0 leave PurposeIds unassigned.
                if (SelectedPurposeId.HasValue)
                {
                    if (SelectedPurposeId.Value != 0)
                        searchCriteria.PurposeIds = new List<int> { SelectedPurposeId.Value };
                }

                // The main area must have a positive Id. This is stricter than the non-zero checks
                // used for the other filters.
                if (SelectedMainArea != null && SelectedMainArea.Id > 0)
                    searchCriteria.MainAreaIds.Add(SelectedMainArea.Id);

                searchCriteria.BiologicalStatusIndexes = BiologicalStatusIndexes;
                searchCriteria.SpeciesIndexes = SpeciesIndexes;
                searchCriteria.StructuralIndexes = StructuralIndexes;
                searchCriteria.ALTypeIds = ALTypeIds ?? new List<int>();

                return searchCriteria;
            }
        }
    }
}
