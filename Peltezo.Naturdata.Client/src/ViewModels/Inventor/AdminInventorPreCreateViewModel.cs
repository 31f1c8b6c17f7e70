/*
 * Lets a user type a first and last name and see existing inventors that resemble it, split into
 * two lists, before handing control to the nextAction callback. At construction BindData loads two
 * caches once from the repositories. The first holds inventors returned for the logged-in user's
 * municipality, and the second holds inventors that GetOthers returns for those same persons' ids;
 * both keep one entry per person, with joined aliases and other-authority names. Each change to
 * FirstName or LastName rebuilds both visible collections from the caches by case-insensitive
 * substring or fuzzy matching. NextCommand passes on either an indicated item from the other list
 * or the typed names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Helpers.FuzzyStrings;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Views.Inventor;
using Peltezo.Naturdata.Domain.Metadata;
using Microsoft.Practices.Prism.Commands;
using log4net;

namespace Peltezo.Naturdata.Client.ViewModels.Inventor
{
    public class AdminInventorPreCreateViewModel : AdminInventorEditableViewModel
    {
        #region Constant definitions

        /// <summary>
        /// Format pattern for the owner list heading; its single placeholder receives the logged-in
        /// user's municipality name in BindData.
        /// </summary>
        private const string OWNER_AUTHORITY_DESCRIPTION_PATTERN = "Verificér at inventøren ikke allerede findes hos {0}";

        #endregion

        #region Field definitions

        private readonly ILog _log;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly IInventorRepository _inventorRepository;
        private readonly IAuthorityRepository _authorityRepository;

        /// <summary>
        /// Cached result of the OwnerInventorDataGrid lookup; it stays null until a grid with that
        /// name is found in an active window.
        /// </summary>
        private DataGrid _ownerInventorDataGrid;
        //
        private string _firstName;
        private string _lastName;
        private string _ownerAuthorityDescription;
        //
        private readonly List<InventorItemViewModel> _ownerInventorItemsInCache;
        private readonly ObservableCollection<InventorItemViewModel> _ownerInventorItems;
        /// <summary>
        /// Same split for the other list: this cache is filled once, and _otherInventorItems holds
        /// the filtered copies whose IsIndicated values drive CanNext.
        /// </summary>
        private readonly List<InventorItemViewModel> _otherInventorItemsInCache;
        private readonly ObservableCollection<InventorItemViewModel> _otherInventorItems;
        //
        private readonly ICommand _showInventorInfoCommand;
        private readonly ICommand _nextCommand;
        private readonly ICommand _closeCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Throws for a null inventorRepository or authorityRepository; the other arguments are
        /// stored or captured as given. Both caches are loaded here, but the visible collections
        /// stay empty until FirstName or LastName is set, because only those setters rebuild them.
        /// </summary>
        public AdminInventorPreCreateViewModel(ILog log, IRequestSecurityToken requestSecurityToken, IInventorRepository inventorRepository, IAuthorityRepository authorityRepository, int authorityId, Action<string, string, int, int, int> nextAction)
        {
            if (inventorRepository == null)
                throw new ArgumentNullException("inventorRepository");
            if (authorityRepository == null)
                throw new ArgumentNullException("authorityRepository");
            //
            _log = log;
            _requestSecurityToken = requestSecurityToken;
            _inventorRepository = inventorRepository;
            _authorityRepository = authorityRepository;
            //
            _showInventorInfoCommand = new DelegateCommand<InventorItemViewModel>(DoShowInventorInfo);
            // Does nothing unless CanNext holds. The first indicated item of the other list is
            // passed with null names plus its authority id, id and person id; otherwise the typed
            // names go out with three zeros. CanNext requires an indicated item whenever a name is
            // empty, so the fallback branch runs only with both names filled in. Indications in
            // the owner list are never read here.
            _nextCommand = new DelegateCommand(() =>
            {
                if (!CanNext)
                    return;
                //
                var selectedItem = _otherInventorItems.Where(p => p.IsIndicated).FirstOrDefault();
                //
                if (selectedItem != null)
                    nextAction.Invoke(null, null, selectedItem.AuthorityId, selectedItem.Id, selectedItem.PersonId);
                else
                    nextAction.Invoke(FirstName, LastName, 0, 0, 0);
            });
            _closeCommand = new DelegateCommand(DoClose);
            //
            _ownerInventorItemsInCache = new List<InventorItemViewModel>();
            _ownerInventorItems = new ObservableCollection<InventorItemViewModel>();
            _otherInventorItemsInCache = new List<InventorItemViewModel>();
            _otherInventorItems = new ObservableCollection<InventorItemViewModel>();
            //
            IsOpen = true;
            AuthorityId = authorityId;
            //
            BindData();
        }

        #endregion

        #region DataGrid definitions

        public DataGrid OwnerInventorDataGrid
        {
            get
            {
                // Only a non-null result is kept, so the search runs again on each access until a
                // grid is found.
                if (_ownerInventorDataGrid == null)
                {
                    // Uses the first active window of the application; with none active, null is
                    // returned and nothing is cached.
                    var parentAppWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(x => x.IsActive);
                    if (parentAppWindow == null)
                        return null;
                    _ownerInventorDataGrid = ControlHelper.FindElementByName<DataGrid>(parentAppWindow, "ownerInventorDataGrid");
                }
                return _ownerInventorDataGrid;
            }
        }

        #endregion

        #region Method definitions

        /// <summary>
        /// The owner cache must be loaded first, because LoadOtherInventorsInCache queries by the
        /// person ids collected in _ownerInventorItemsInCache.
        /// </summary>
        private void BindData()
        {
            _ownerAuthorityDescription = string.Format(OWNER_AUTHORITY_DESCRIPTION_PATTERN, ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityName);
            //
            LoadOwnerInventorsInCache();
            LoadOtherInventorsInCache();
        }

        #region Inventors belonging to owner

        /// <summary>
        /// Builds one cache entry per person among the inventors returned for the user's
        /// municipality; each person costs one more repository call for its other authority ids.
        /// </summary>
        private void LoadOwnerInventorsInCache()
        {
            var allAuthorities = _authorityRepository.GetAll();
            var groupedOwners = _inventorRepository.GetOwners(ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID).GroupBy(p => p.PersonId).ToList();
            foreach (var groupedOwner in groupedOwners)
            {
                // The first record of a group supplies Id, AuthorityId and both names; later
                // records of the same person contribute only their aliases.
                var owner = groupedOwner.First();
                // Distinct aliases in order of first appearance, e.g. records with aliases "A",
                // "B", "A" give "A, B" once joined below.
                var aliases = groupedOwner.GroupBy(p => p.Alias).Select(p => p.First().Alias).ToList();
                var otherAuthorityIds = _inventorRepository.GetOtherAuthorityIdsByPersonId(owner.PersonId, ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID);
                // Maps the ids to names from the full authority list, drops duplicate names and
                // sorts the rest, so two matching authorities both named "X" show as a single "X".
                var otherAuthorityNames = allAuthorities.Where(p => otherAuthorityIds.Contains(p.Id)).GroupBy(p => p.Name).Select(p => p.First().Name).OrderBy(p => p).ToList();
                //
                var inventor = new InventorItemViewModel();
                inventor.Id = owner.Identifier;
                inventor.PersonId = owner.PersonId;
                inventor.AuthorityId = owner.AuthorityId;
                inventor.FirstName = owner.FirstName;
                inventor.LastName = owner.LastName;
                inventor.Alias = string.Join(", ", aliases);
                inventor.OtherAuthorities = string.Join(", ", otherAuthorityNames);
                //
                _ownerInventorItemsInCache.Add(inventor);
            }
        }

        /// <summary>
        /// Rebuilds the visible owner list from the cache. A typed value matches when the
        /// lower-cased cached name contains it or FuzzyEquals accepts the pair with 0.3. With both
        /// names typed, a match on either name is enough. With neither, include stays false and the
        /// list ends up empty.
        /// </summary>
        private void UpdateOwnerInventors()
        {
            _ownerInventorItems.Clear();
            //
            InventorItemViewModel match = null;
            foreach (var ownerInventorItemInCache in _ownerInventorItemsInCache)
            {
                var include = false;
                if (!String.IsNullOrEmpty(FirstName) && !String.IsNullOrEmpty(LastName))
                    include = ownerInventorItemInCache.FirstName.ToLower().Contains(FirstName.ToLower()) || ownerInventorItemInCache.FirstName.ToLower().FuzzyEquals(FirstName.ToLower(), 0.3) ||
                                 ownerInventorItemInCache.LastName.ToLower().Contains(LastName.ToLower()) || ownerInventorItemInCache.LastName.ToLower().FuzzyEquals(LastName.ToLower(), 0.3);
                else if (!String.IsNullOrEmpty(FirstName))
                    include = ownerInventorItemInCache.FirstName.ToLower().Contains(FirstName.ToLower()) || ownerInventorItemInCache.FirstName.ToLower().FuzzyEquals(FirstName.ToLower(), 0.3);
                else if (!String.IsNullOrEmpty(LastName))
                    include = ownerInventorItemInCache.LastName.ToLower().Contains(LastName.ToLower()) || ownerInventorItemInCache.LastName.ToLower().FuzzyEquals(LastName.ToLower(), 0.3);
                //
                if (!include)
                    continue;
                //
                var inventor = new InventorItemViewModel();
                // Fresh items are added rather than the cached ones, so setting IsIndicated here
                // never touches the cache entries.
                inventor.Id = ownerInventorItemInCache.Id;
                inventor.PersonId = ownerInventorItemInCache.PersonId;
                inventor.AuthorityId = ownerInventorItemInCache.AuthorityId;
                inventor.Alias = ownerInventorItemInCache.Alias;
                inventor.FirstName = ownerInventorItemInCache.FirstName;
                inventor.LastName = ownerInventorItemInCache.LastName;
                inventor.OtherAuthorities = ownerInventorItemInCache.OtherAuthorities;
                _ownerInventorItems.Add(inventor);
                // Marked only when both typed names are present and equal the item's names
                // ignoring case, e.g. "anna"/"berg" against "Anna Berg"; substring or fuzzy
                // matches stay unmarked.
                inventor.IsIndicated = !string.IsNullOrEmpty(FirstName) && inventor.FirstName.ToLower() == FirstName.ToLower() &&
                                         !string.IsNullOrEmpty(LastName) && inventor.LastName.ToLower() == LastName.ToLower();
                // Only the first exact match is scrolled into view, and only when the grid can be
                // found.
                if (match == null && inventor.IsIndicated)
                    match = inventor;
            }
            //
            if (match != null && OwnerInventorDataGrid != null)
                OwnerInventorDataGrid.ScrollIntoView(match);
        }

        #endregion

        #region Inventors belonging to other authorities

        /// <summary>
        /// Fetches inventors via GetOthers for the owner cache's distinct person ids and the user's
        /// municipality, then groups and flattens them one entry per person, the same way
        /// LoadOwnerInventorsInCache does.
        /// </summary>
        private void LoadOtherInventorsInCache()
        {
            var allAuthorities = _authorityRepository.GetAll();
            var otherPersonIds = _ownerInventorItemsInCache.Select(p => p.PersonId).Distinct().ToList();
            var groupedOthers = _inventorRepository.GetOthers(otherPersonIds, ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID).GroupBy(p => p.PersonId).ToList();
            foreach (var groupedOther in groupedOthers)
            {
                var other = groupedOther.First();
                var aliases = groupedOther.GroupBy(p => p.Alias).Select(p => p.First().Alias).ToList();
                var otherAuthorityIds = _inventorRepository.GetOtherAuthorityIdsByPersonId(other.PersonId, ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID);
                var otherAuthorityNames = allAuthorities.Where(p => otherAuthorityIds.Contains(p.Id)).GroupBy(p => p.Name).Select(p => p.First().Name).OrderBy(p => p).ToList();
                //
                var inventor = new InventorItemViewModel();
                inventor.Id = other.Identifier;
                inventor.PersonId = other.PersonId;
                inventor.AuthorityId = other.AuthorityId;
                inventor.FirstName = other.FirstName;
                inventor.LastName = other.LastName;
                inventor.Alias = string.Join(", ", aliases);
                inventor.OtherAuthorities = string.Join(", ", otherAuthorityNames);
                //
                _otherInventorItemsInCache.Add(inventor);
            }
        }

        /// <summary>
        /// Uses the same containment-or-fuzzy test as the owner list, but when both names are typed
        /// the first name and the last name must each pass. Example: typing "Ann" and "Berg", a
        /// cached "Hanne Olsen" passes the first-name test by containment, which is enough for the
        /// owner list, but here "olsen" must also pass against "berg".
        /// </summary>
        private void UpdateOtherInventors()
        {
            _otherInventorItems.Clear();
            //
            foreach (var otherInventorItemInCache in _otherInventorItemsInCache)
            {
                var include = false;
                if (!String.IsNullOrEmpty(FirstName) && !String.IsNullOrEmpty(LastName))
                    include = (otherInventorItemInCache.FirstName.ToLower().Contains(FirstName.ToLower()) || otherInventorItemInCache.FirstName.ToLower().FuzzyEquals(FirstName.ToLower(), 0.3)) &&
                                 (otherInventorItemInCache.LastName.ToLower().Contains(LastName.ToLower()) || otherInventorItemInCache.LastName.ToLower().FuzzyEquals(LastName.ToLower(), 0.3));
                else if (!String.IsNullOrEmpty(FirstName))
                    include = otherInventorItemInCache.FirstName.ToLower().Contains(FirstName.ToLower()) || otherInventorItemInCache.FirstName.ToLower().FuzzyEquals(FirstName.ToLower(), 0.3);
                else if (!String.IsNullOrEmpty(LastName))
                    include = otherInventorItemInCache.LastName.ToLower().Contains(LastName.ToLower()) || otherInventorItemInCache.LastName.ToLower().FuzzyEquals(LastName.ToLower(), 0.3);
                //
                if (!include)
                    continue;
                //
                var inventor = new InventorItemViewModel();
                inventor.Id = otherInventorItemInCache.Id;
                inventor.PersonId = otherInventorItemInCache.PersonId;
                inventor.AuthorityId = otherInventorItemInCache.AuthorityId;
                inventor.Alias = otherInventorItemInCache.Alias;
                inventor.FirstName = otherInventorItemInCache.FirstName;
                inventor.LastName = otherInventorItemInCache.LastName;
                inventor.OtherAuthorities = otherInventorItemInCache.OtherAuthorities;
                // Every rebuild creates fresh items, so an indication on an earlier item is
                // dropped at the next name change; this handler re-raises CanNext whenever the new
                // item's IsIndicated changes.
                inventor.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "IsIndicated")
                        RaisePropertyChanged(() => CanNext);
                };
                _otherInventorItems.Add(inventor);
            }
        }

        #endregion

        /// <summary>
        /// Called from both name setters; each list is filtered from its own cache, independently
        /// of the other.
        /// </summary>
        private void UpdateStates()
        {
            UpdateOwnerInventors();
            UpdateOtherInventors();
        }

        #endregion

        #region Property definitions

        /// <summary>
        /// Set once from the constructor argument; it is private, so nothing can bind to it.
        /// </summary>
        private int AuthorityId { get; set; }

        public string FirstName
        {
            get
            {
                return _firstName;
            }

            set
            {
                // An unchanged value returns early, so assigning the same name again does not
                // rebuild the lists.
                if (value == _firstName)
                    return;
                // Each accepted change notifies FirstName and CanNext, then refilters both lists
                // through UpdateStates.
                _firstName = value;
                RaisePropertyChanged(() => FirstName);
                RaisePropertyChanged(() => CanNext);
                UpdateStates();
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }

            set
            {
                // Mirrors FirstName: an equal value is ignored, and any other change notifies and
                // refilters both lists.
                if (value == _lastName)
                    return;
                _lastName = value;
                RaisePropertyChanged(() => LastName);
                RaisePropertyChanged(() => CanNext);
                UpdateStates();
            }
        }

        /// <summary>
        /// BindData writes the backing field directly, so the initial text raises no change
        /// notification.
        /// </summary>
        public string OwnerAuthorityDescription
        {
            get
            {
                return _ownerAuthorityDescription;
            }

            set
            {
                if (value == _ownerAuthorityDescription)
                    return;
                _ownerAuthorityDescription = value;
                RaisePropertyChanged(() => OwnerAuthorityDescription);
            }
        }

        public ObservableCollection<InventorItemViewModel> OwnerInventorItems
        {
            get
            {
                return _ownerInventorItems;
            }
        }

        public ObservableCollection<InventorItemViewModel> OtherInventorItems
        {
            get
            {
                return _otherInventorItems;
            }
        }

        public ICommand ShowInventorInfoCommand
        {
            get
            {
                return _showInventorInfoCommand;
            }
        }

        /// <summary>
        /// Ignores a null item; otherwise places an info view for the item's PersonId, with a new
        /// view model on the same repositories, in the currently active content grid.
        /// </summary>
        private void DoShowInventorInfo(InventorItemViewModel inventor)
        {
            if (inventor == null)
                return;
            //
            var inventorInfoView = new AdminInventorInfoView() { DataContext = new AdminInventorInfoViewModel(_inventorRepository, _authorityRepository, inventor.PersonId) };
            AppWindowHelper.AddControlToCurrentActiveContentGrid(inventorInfoView);
        }

        /// <summary>
        /// Always true when both names are typed, so Next can go on with the typed names. If either
        /// name is empty, an indicated item in the other list is required; owner items do not
        /// count. With both names empty the other list is empty, so the result is false.
        /// </summary>
        public bool CanNext
        {
            get
            {
                if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
                    return _otherInventorItems.Any(p => p.IsIndicated);
                return true;
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return _nextCommand;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
        }

        /// <summary>
        /// Only sets the inherited IsOpen flag to false; the caches and lists are left as they are.
        /// </summary>
        private void DoClose()
        {
            IsOpen = false;
        }

        #endregion
    }
}
