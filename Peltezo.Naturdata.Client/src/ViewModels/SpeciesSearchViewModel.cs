/*
 * Searches a species list loaded once from the repository, shows the hits in a sortable grid and a
 * taxonomy tree, and keeps a two-column list of chosen species. A search runs through a Worker
 * task that filters by list type and keywords into a result buffer. It then rebuilds the tree and
 * the grid on the UI dispatcher. Grid selection or a tree filter fills a working species list,
 * which the insert commands turn into chosen entries and report through the constructor callbacks.
 * Removing entries also prunes both columns and reports the removed identifiers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class SpeciesSearchViewModel : ClosableViewModel
    {
        #region Private Member

        private readonly ISpeciesRepository _speciesRepository;
        /// <summary>
        /// Decides both the grid selection mode and which insert path runs: a single pick that
        /// closes the dialog, or appending to the chosen list.
        /// </summary>
        private readonly bool _singleSelection;
        /// <summary>
        /// Required by the constructor. It receives a one-item list in single mode, or the whole
        /// chosen list after each multi insert.
        /// </summary>
        private readonly Action<IEnumerable<CurrentSpeciesViewModel>> _afterInserted;
        /// <summary>
        /// Optional; when set it receives the identifiers of the entries removed by the remove
        /// command.
        /// </summary>
        private readonly Action<List<int>> _afterRemoved;
        private readonly ICommand _removeSelectedCommand;

        /// <summary>
        /// Every chosen entry, in insertion order; each one is also held in exactly one of the two
        /// column collections, so removals must touch all three.
        /// </summary>
        private readonly List<CurrentSpeciesViewModel> _internalSelectedList = new List<CurrentSpeciesViewModel>();

        /// <summary>
        /// Species picked in the grid, or copied from the tree filter, waiting to be inserted; a
        /// search clears it.
        /// </summary>
        private List<SpeciesStructure> _species = new List<SpeciesStructure>();
        /// <summary>
        /// Leaf species under the tree node picked as a filter; an empty list means the results are
        /// not narrowed by taxonomy.
        /// </summary>
        private List<SpeciesStructure> _filteredSpecies = new List<SpeciesStructure>();

        #endregion

        /// <summary>
        /// Called after a multi insert has updated the chosen list.
        /// </summary>
        public Action UiActionAfterInserted { get; set; }
        /// <summary>
        /// Called only when a search or re-sort yields at least one real result.
        /// </summary>
        public Action UiActionAfterSearched { get; set; }

        #region Constructor

        /// <summary>
        /// A positive listCode limits every search to species on that list and starts in sort-order
        /// mode; zero starts in alphabetic mode; a negative value sets neither sort flag.
        /// afterRemoved may be null.
        /// </summary>
        public SpeciesSearchViewModel(bool singleSelection, int listCode, Action<IEnumerable<CurrentSpeciesViewModel>> afterInserted, Action<List<int>> afterRemoved, ISpeciesRepository speciesRepository)
        {
            if (afterInserted == null) throw new ArgumentNullException("afterInserted");
            if (speciesRepository == null) throw new ArgumentNullException("speciesRepository");

            _speciesRepository = speciesRepository;
            _singleSelection = singleSelection;
            _filteredSpeciesListTypeId = listCode;
            _afterInserted = afterInserted;
            _afterRemoved = afterRemoved;

            // For example, listCode 3 gives sort-order mode and listCode 0 gives alphabet mode.
            _sortBySortOrder = _filteredSpeciesListTypeId > 0;
            _sortByAlphabet = _filteredSpeciesListTypeId == 0;

            _removeSelectedCommand = new DelegateCommand(DoRemoveSelectedCommand);

            _results = new ObservableCollection<SpeciesWithSynonym>();

            // Loaded once; every later search, the attribute list and the tree are built from this
            // snapshot.
            _allSpecies = _speciesRepository.GetAll();

            // Must run after the species are loaded, since the attribute choices come from their
            // lists.
            LoadSpeciesAttributes();
        }
        #endregion

        #region Remove Selected Command
        
        /// <summary>
        /// Removes the ticked entries from both columns and the chosen list, then refreshes the
        /// remove button and reports the identifiers. Each query is copied with ToList first, so
        /// items are not removed from a collection while it is being enumerated.
        /// </summary>
        private void DoRemoveSelectedCommand()
        {
            // Support for single
            FirstColumnSources.Where(x => x.IsSelected).ToList().ForEach(x => FirstColumnSources.Remove(x));
            SecondColumnSources.Where(x => x.IsSelected).ToList().ForEach(x => SecondColumnSources.Remove(x));

            var removedIds = new List<int>();
            _internalSelectedList.Where(x => x.IsSelected).ToList().ForEach(x =>
            {
                removedIds.Add(x.Identifier);
                _internalSelectedList.Remove(x);
            });

            UpdateRemoveButtonState();

            // Fire event
            if (_afterRemoved != null)
            {
                // The reported list may be empty when nothing was ticked.
                _afterRemoved(removedIds);
            }
        }

        /// <summary>
        /// A null argument leaves everything unchanged. The given entries are appended, an
        /// IsSelected handler is attached to every chosen entry, and then the whole chosen list is
        /// spread over the columns.
        /// </summary>
        public void Initialize(List<CurrentSpeciesViewModel> currentSpecies)
        {
            if (currentSpecies == null) return;

            // Add species
            _internalSelectedList.AddRange(currentSpecies);

            // Add event handled
            foreach (var item in _internalSelectedList)
            {
                // Any change of an entry's IsSelected flag recomputes whether the remove button is
                // enabled.
                item.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName != "IsSelected") return;
                    UpdateRemoveButtonState();
                };    
            }
            
            // Alternates by position: with five entries, positions 0, 2 and 4 go to the first
            // column and 1 and 3 to the second.
            var index = 0;
            foreach (var item in _internalSelectedList)
            {
                if (index%2 == 0)
                {
                    FirstColumnSources.Add(item);
                }
                else
                {
                    SecondColumnSources.Add(item);
                }
                index++;
            }
        }

        /// <summary>
        /// Throws on null. Adds one display entry to the first column without a selection handler.
        /// </summary>
        public void InitializeSingle(SpeciesStructure speciesStructure)
        {
            if (speciesStructure == null) throw new ArgumentNullException("speciesStructure");

            var cs = new CurrentSpeciesViewModel { Identifier = speciesStructure.Id, DisplayName = StringFormatter.ToDisplayName(speciesStructure) };
            _internalSelectedList.Add(cs);
            FirstColumnSources.Add(cs);

        }

        public ICommand RemoveSelectedCommand { get { return _removeSelectedCommand; } }

        private bool _enableRemoveButton;
        public bool EnableRemoveButton
        {
            get { return _enableRemoveButton; }
            set
            {
                // Raises a change only when the value actually differs.
                if (value == _enableRemoveButton) return;
                _enableRemoveButton = value;
                RaisePropertyChanged(() => EnableRemoveButton);
            }
        }

        #endregion

        #region Search by keyword

        /* When the seach return the result, there are 2 modes for sorting 
        * 1. By sortOrder: depend on speciesList Type
        * 2. By Alphabet : The results will be sorted in Alphabet
        */

        private List<SpeciesStructure> _allSpecies;
        private bool _sortByAlphabet;
        private bool _sortBySortOrder;
        private ObservableCollection<CurrentSpeciesViewModel> _firstColumnSources;
        private ObservableCollection<CurrentSpeciesViewModel> _secondColumnSources;
        private SpeciesStructure _selectedSpecies;


        private string _dkkeyword;
        /// <summary>
        /// A case-insensitive comparer that follows Danish collation rules, used for every
        /// alphabetic ordering of results.
        /// </summary>
        private readonly StringComparer _dkComparer = StringComparer.Create(new CultureInfo("da-DK"), true);
        
        /// <summary>
        /// Search by keyword in Danish
        /// </summary>
        public string DkKeyword
        {
            get { return _dkkeyword; }
            set
            {
                if (value == _dkkeyword) return;
                _dkkeyword = value; 
                RaisePropertyChanged(() => DkKeyword);
                // CanSearch depends on the keywords, so it is raised with them.
                RaisePropertyChanged(() => CanSearch);

            }
        }

        private string _latinkeyword;
        /// <summary>
        /// Search by keyword in Latin
        /// </summary>
        public string LatinKeyword
        {
            get { return _latinkeyword; }
            set
            {
                if (value == _latinkeyword) return;
                _latinkeyword = value;
                RaisePropertyChanged(() => LatinKeyword);
                RaisePropertyChanged(() => CanSearch);
            }
        }

        public bool CanSearch
        {
            // True when either keyword is non-empty or an attribute list is chosen. A
            // whitespace-only keyword enables the search, but the search treats it as absent and
            // lists every species allowed by the list filters.
            get { return !string.IsNullOrEmpty(_dkkeyword) || !string.IsNullOrEmpty(_latinkeyword) || _selectedSpeciesListTypeId > 0; }
        }

        public bool SortByAlphabet
        {
            get { return _sortByAlphabet; }
            set
            {
                // Acts like one radio button of a pair: setting true clears the sort-order flag
                // and re-sorts the current results; setting false only changes this flag.
                if (value == _sortByAlphabet) return;
                _sortByAlphabet = value;
                RaisePropertyChanged(() => SortByAlphabet);
                if (!_sortByAlphabet) return;
                _sortBySortOrder = false;

                Results = new ObservableCollection<SpeciesWithSynonym>(ApplySortBy());
            }
        }


        public bool SortBySortOrder
        {
            get { return _sortBySortOrder; }
            set
            {
                if (value == _sortBySortOrder) return;
                _sortBySortOrder = value;
                RaisePropertyChanged(() => SortBySortOrder);
                // Mirrors SortByAlphabet: setting true clears the alphabet flag and re-sorts.
                if (!_sortBySortOrder) return;
                _sortByAlphabet = false;

                Results = new ObservableCollection<SpeciesWithSynonym>(ApplySortBy());
            }
        }

        public ObservableCollection<CurrentSpeciesViewModel> FirstColumnSources
        {
            get
            {
                // Created on first read, so callers can add to it before any binding takes place.
                return _firstColumnSources ?? (_firstColumnSources = new ObservableCollection<CurrentSpeciesViewModel>());
            }
            set
            {
                if (value == _firstColumnSources) return;
                _firstColumnSources = value;
                RaisePropertyChanged(() => FirstColumnSources);
            }
        }

        public ObservableCollection<CurrentSpeciesViewModel> SecondColumnSources
        {
            get
            {
                return _secondColumnSources ?? (_secondColumnSources = new ObservableCollection<CurrentSpeciesViewModel>());
            }
            set
            {
                if (value == _secondColumnSources) return;
                _secondColumnSources = value;
                RaisePropertyChanged(() => SecondColumnSources);
            }
        }

        public SpeciesStructure SelectedSpecies
        {
            get { return _selectedSpecies; }
            set
            {
                if (value == _selectedSpecies) return;
                _selectedSpecies = value;
                RaisePropertyChanged("SelectedSpecies");
            }
        }

        private bool _hasRecord;

        public bool HasRecord
        {
            get { return _hasRecord; }
            set
            {
                // Raises a change on every assignment, even when the value is unchanged.
                _hasRecord = value;
                RaisePropertyChanged(() => HasRecord);
            }
        }

        private bool? _hasSpeciesTreeNode;

        public bool? HasSpeciesTreeNode
        {
            get { return _hasSpeciesTreeNode; }
            set
            {
                _hasSpeciesTreeNode = value;
                RaisePropertyChanged(() => HasSpeciesTreeNode);
            }
        }

        /// <summary>
        /// The unsorted hits of the last search; ApplySortBy reads it each time results are
        /// rebuilt.
        /// </summary>
        private List<SpeciesWithSynonym> _searchReturned = new List<SpeciesWithSynonym>();

        public bool ShowSortBy
        {
            // The sort choice is shown only when results come from a fixed list and carry a sort
            // order.
            get { return _filteredSpeciesListTypeId > 0; }
        }

        /// <summary>
        /// Single selection only lets the grid pick one row; InsertSingle uses the first picked
        /// species.
        /// </summary>
        public DataGridSelectionMode SelectionMode
        {
            get { return _singleSelection ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended; }
        }

        private ObservableCollection<SpeciesWithSynonym> _results;
        public ObservableCollection<SpeciesWithSynonym> Results
        {
            get { return _results; }
            set
            {
                if (value == _results) return;
                _results = value;
                RaisePropertyChanged("Results");
            }
        }

        private ICommand _searchCommand;

        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new DelegateCommand(DoSearch));
            }
        }

        /// <summary>
        /// Builds the displayed order from the last search hits. A tree filter first keeps only
        /// hits whose species id is in it. Sort-order mode wins; otherwise a Danish keyword orders
        /// by Danish then Latin name, a Latin keyword by Latin name, and no keyword by Danish name.
        /// </summary>
        private IEnumerable<SpeciesWithSynonym> ApplySortBy()
        {
            var returnedSpeciesStructures = _searchReturned;

            // An empty tree filter means no narrowing.
            if (_filteredSpecies.Count > 0)
            {
                var ids = _filteredSpecies.Select(p => p.Id).ToList();
                returnedSpeciesStructures = returnedSpeciesStructures.Where(p => ids.Contains(p.SpeciesStructure.Id)).ToList();
            }

            if (SortBySortOrder)
            {
                // Entries without an explicit order were stored as Int32.MaxValue, so orders 3, 0,
                // 1 appear as 1, 3, then the unordered one.
                return returnedSpeciesStructures.OrderBy(x => x.SortOrder);
            }

            if (!string.IsNullOrWhiteSpace(DkKeyword))
            {
                return returnedSpeciesStructures.OrderBy(x => x.DKName, _dkComparer).ThenBy(x => x.LatinName, _dkComparer);
            }

            if (!string.IsNullOrWhiteSpace(LatinKeyword))
            {
                return returnedSpeciesStructures.OrderBy(x => x.LatinName, _dkComparer);
            }

            // Alphabet
            return returnedSpeciesStructures.OrderBy(x => x.DKName, _dkComparer);
        }


        /// <summary>
        /// Clears the grid selection and the tree filter, then runs the search as a Worker task. On
        /// completion SpeciesSearchDoneEvent is published with the HasRecord value that the search
        /// set.
        /// </summary>
        public void DoSearch()
        {
            _species.Clear();
            _filteredSpecies.Clear();
            RaisePropertyChanged(() => HasSelectedSpecies);
            RaisePropertyChanged(() => HasSelectedTaxonomy);

            var task = new SearchLocalSpeciesTask(SearchLocalSpecies);

            var worker = new Worker(new ScenarioImpl("", new[] { task }), IoC.Container.Current.Resolve<log4net.ILog>())
            {
                AutoCloseDialogOnSuccess = true,
                InvokeOnCompleteCloseButtonClicked = false,
            };

            // Event handler
            worker.WorkerCompleted += w => ApplicationContext.Current.EventAggregator.GetEvent<SpeciesSearchDoneEvent>().Publish(HasRecord);

            // SearchLocalSpecies may run away from the UI thread, which is why its results are
            // applied through the dispatcher.
            worker.Run();
        }

        /// <summary>
        /// Fills the result buffer from the loaded species, then rebuilds the tree before the grid.
        /// The order matters because the grid re-applies any tree filter.
        /// </summary>
        private void SearchLocalSpecies()
        {
            _searchReturned = new List<SpeciesWithSynonym>();

            IEnumerable<SpeciesStructure> speciesList = _allSpecies.AsEnumerable();
            if (speciesList == null) return;

            // The constructor's list code is a fixed filter, so every later lookup of that list
            // entry on these species finds one.
            if (_filteredSpeciesListTypeId > 0)
            {
                speciesList = speciesList.Where(x => x.SpeciesLists.Any(p => p.SpeciesListTypeId == _filteredSpeciesListTypeId));
            }

            // The attribute chosen by the user narrows further; zero means no attribute filter.
            var filteredSpeciesStructures = _selectedSpeciesListTypeId == 0
              ? speciesList.ToList()
              : speciesList.Where(x => x.SpeciesLists.Any(p => p.SpeciesListTypeId == _selectedSpeciesListTypeId)).ToList();

            if (!string.IsNullOrWhiteSpace(DkKeyword))
            {
                foreach (var structure in filteredSpeciesStructures)
                {
                    string synonymMatched;
                    // A Danish hit is added once per species id. When the match came through a
                    // synonym, it is shown in parentheses, e.g. "Name (Synonym)".
                    if (IsMatch(structure.DanishName, structure.DanishSynonyms, DkKeyword, out synonymMatched) &&
                        !_searchReturned.Any(p => p.SpeciesStructure.Id == structure.Id))
                    {
                        var displayName = string.IsNullOrWhiteSpace(synonymMatched) ? structure.DanishName : structure.DanishName + " (" + synonymMatched + ")";
                        var sortOrder = 0;
                        if (_filteredSpeciesListTypeId > 0)
                        {
                            sortOrder = structure.SpeciesLists.Find(p => p.SpeciesListTypeId == _filteredSpeciesListTypeId).SortOrder;
                            // A stored order of 0 is replaced by Int32.MaxValue, so unordered
                            // species sort after all ordered ones.
                            if (sortOrder == 0)
                                sortOrder = Int32.MaxValue;
                        }
                        _searchReturned.Add(new SpeciesWithSynonym { DKName = displayName, LatinName = structure.LatinName, SortOrder = sortOrder, SpeciesStructure = structure });
                    }
                }

                // With both keywords, only the Danish hits whose Latin name or synonym also
                // matches are kept. Their Danish display name and sort order are preserved, and
                // the Latin text gains any matched synonym.
                if (!string.IsNullOrWhiteSpace(LatinKeyword))
                {
                    var tempList = new List<SpeciesWithSynonym>();
                    foreach (var item in _searchReturned)
                    {
                        string synonymMatched;
                        if (IsMatch(item.LatinName, item.SpeciesStructure.LatinSynonyms, LatinKeyword, out synonymMatched))
                        {
                            var displayName = string.IsNullOrWhiteSpace(synonymMatched) ? item.LatinName : item.LatinName + " (" + synonymMatched + ")";
                            tempList.Add(new SpeciesWithSynonym { DKName = item.DKName, LatinName = displayName, SortOrder = item.SortOrder, SpeciesStructure = item.SpeciesStructure });
                        }
                    }
                    _searchReturned = tempList;
                }

            }
            else if (!string.IsNullOrWhiteSpace(LatinKeyword))
            {
                // Latin-only search: same shape as the Danish branch, matching the Latin name and
                // Latin synonyms.
                foreach (var structure in filteredSpeciesStructures)
                {
                    string synonymMatched;
                    if (IsMatch(structure.LatinName, structure.LatinSynonyms, LatinKeyword, out synonymMatched))
                    {
                        var displayName = string.IsNullOrWhiteSpace(synonymMatched) ? structure.LatinName : structure.LatinName + " (" + synonymMatched + ")";
                        var sortOrder = 0;
                        if (_filteredSpeciesListTypeId > 0)
                        {
                            sortOrder = structure.SpeciesLists.Find(p => p.SpeciesListTypeId == _filteredSpeciesListTypeId).SortOrder;
                            if (sortOrder == 0)
                                sortOrder = Int32.MaxValue;
                        }
                        _searchReturned.Add(new SpeciesWithSynonym { DKName = structure.DanishName, LatinName = displayName, SortOrder = sortOrder, SpeciesStructure = structure });
                    }
                }
            }
            else //dont have both dk and latin
            {
                // No usable keyword: every species that passed the list filters becomes a hit with
                // its plain names.
                foreach (var structure in filteredSpeciesStructures)
                {
                    var sortOrder = 0;
                    if (_filteredSpeciesListTypeId > 0)
                    {
                        sortOrder = structure.SpeciesLists.Find(p => p.SpeciesListTypeId == _filteredSpeciesListTypeId).SortOrder;
                        if (sortOrder == 0)
                            sortOrder = Int32.MaxValue;
                    }
                    _searchReturned.Add(new SpeciesWithSynonym { LatinName = structure.LatinName, DKName = structure.DanishName, SortOrder = sortOrder, SpeciesStructure = structure });
                }
            }

            UpdateSpeciesTree();
            UpdateResults();
        }

        /// <summary>
        /// Rebuilds Results on the dispatcher thread, or runs directly when already on it. An empty
        /// result gets one blank placeholder row and HasRecord false.
        /// </summary>
        private void UpdateResults()
        {
            Action action = () =>
            {
                Results = new ObservableCollection<SpeciesWithSynonym>(ApplySortBy());

                if (Results.Count > 0 && UiActionAfterSearched != null)
                {
                    UiActionAfterSearched();
                }

                // The placeholder has no species attached, so the selection command ignores it.
                if (Results.Count == 0)
                {
                    Results.Add(new SpeciesWithSynonym());
                    HasRecord = false;
                }
                else
                {
                    HasRecord = true;
                }
            };

            if (Application.Current.Dispatcher.Thread.ManagedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                Application.Current.Dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Matches when the name, with hyphens removed and trimmed, starts with the keyword
        /// (hyphens removed), ignoring case. Otherwise the first such synonym is returned through
        /// synonymMatched. Failing both, a comma-separated keyword matches only if every piece
        /// matches on its own.
        /// </summary>
        private static bool IsMatch(string name, List<string> synonyms, string keyword, out string synonymMatched)
        {
            // Remove hyphens
            keyword = keyword.Replace("-", "");

            synonymMatched = string.Empty;

            if (!string.IsNullOrWhiteSpace(name) && name.Replace("-", "").Trim().StartsWith(keyword, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (synonyms != null)
            {
                // Only the first matching synonym is reported, even if several match.
                var match = synonyms.FirstOrDefault(x => x.Replace("-", "").Trim().StartsWith(keyword, StringComparison.OrdinalIgnoreCase));

                if (!string.IsNullOrWhiteSpace(match))
                {
                    synonymMatched = match;
                    return true;
                }
            }

            // cap mutiple key words with ',', we have to find all the words match a species
            var keyList = keyword.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => k.Trim()).ToList();

            // A single piece means there is nothing to combine, so the keyword has failed.
            if (keyList.Count == 1)
                return false;

            // find a species has all keywords
            foreach (var key in keyList)
            {
                // Each piece may match the name or a different synonym. For name "Bog" with
                // synonym "Ask", the keyword "bo, as" matches and synonymMatched ends as "Ask",
                // the value set by the last piece.
                if (!IsMatch(name, synonyms, key.Trim(), out synonymMatched))
                    return false;
            }

            return true;
        }
        #endregion

        #region Insert Command

        private ICommand _insertCommand;

        public ICommand InsertCommand
        {
            get
            {
                // The command parameter must be non-null, and its text must parse as a boolean
                // ("True" or "False"); it says whether to close after inserting.
                return _insertCommand ?? (_insertCommand = new DelegateCommand<Object>(closeDialog => DoInsert(bool.Parse(closeDialog.ToString()))));
            }
        }

        /// <summary>
        /// Hands only the first picked species to the callback with RegIdentifier 1, without
        /// touching the chosen list, and closes even when nothing was picked.
        /// </summary>
        private void InsertSingle()
        {
            if (_afterInserted != null)
            {
                var first = _species.FirstOrDefault();
                if (first != null)
                {
                    _afterInserted(new List<CurrentSpeciesViewModel>
                                {
                                    new CurrentSpeciesViewModel {Identifier = first.Id, DisplayName = StringFormatter.ToDisplayName(first), RegIdentifier = 1, SpeciesStructure = first}
                                });
                }
            }
            DoCancel(null);
        }

        private void InsertMulti()
        {
            // Registration numbers continue from the highest existing one: with a maximum of 4,
            // new entries get 5, 6 and so on; an empty list starts at 1.
            var regIdentifier = _internalSelectedList.Count == 0 ? 1 : _internalSelectedList.Max(x => x.RegIdentifier) + 1;

            // add to insert list
            var identifiers = _internalSelectedList.Select(x => x.Identifier).ToList();
            // Species already chosen are skipped by identifier, so repeated inserts do not
            // duplicate entries.
            foreach (var species in _species.Where(s => !identifiers.Contains(s.Id)).ToList())
            {
                var currentSpeciesViewModel = new CurrentSpeciesViewModel { Identifier = species.Id, DisplayName = StringFormatter.ToDisplayName(species), RegIdentifier = regIdentifier++, SpeciesStructure = species };
                currentSpeciesViewModel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName != "IsSelected") return;
                    UpdateRemoveButtonState();
                };

                _internalSelectedList.Add(currentSpeciesViewModel);

                // Each new entry goes to the shorter column, with ties going to the first, which
                // keeps the columns balanced.
                if (FirstColumnSources.Count > SecondColumnSources.Count)
                {
                    SecondColumnSources.Add(currentSpeciesViewModel);
                }
                else
                {
                    FirstColumnSources.Add(currentSpeciesViewModel);
                }
            }

            // Listeners receive the full chosen list, not only the newly added entries.
            UpdateExternalListeners();
        }

        private void UpdateExternalListeners()
        {
            // Trigger outside event
            if (_afterInserted != null)
            {
                _afterInserted(_internalSelectedList);
            }

            if (UiActionAfterInserted != null)
            {
                UiActionAfterInserted();
            }
        }

        private void UpdateRemoveButtonState()
        {
            // Enabled while any chosen entry is ticked.
            EnableRemoveButton = _internalSelectedList.Any(x => x.IsSelected);
        }

        /// <summary>
        /// Single mode always closes and publishes nothing. Multi mode appends, publishes
        /// SpeciesSearchSelectionChosenEvent, and closes only when asked.
        /// </summary>
        private void DoInsert(bool closeDialog)
        {
            if (_singleSelection)
            {
                InsertSingle();
                return;
            }

            InsertMulti();

            // publish event
            ApplicationContext.Current.EventAggregator.GetEvent<SpeciesSearchSelectionChosenEvent>().Publish(true);

            if (closeDialog)
            {
                DoCancel(null);
            }
        }

        #endregion

        #region Cancel Command

        /// <summary>
        /// A new command object is created on every read.
        /// </summary>
        public ICommand CancelCommand { get { return new RelayCommand(DoCancel); } }
        public UIElement TriggerElement { get; set; }

        /// <summary>
        /// Closes the popup through IsOpen. Focus then moves on from the trigger element, when one
        /// is set.
        /// </summary>
        private void DoCancel(object obj)
        {
            IsOpen = false;
            if (TriggerElement == null) return;

            var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
            TriggerElement.MoveFocus(tRequest);
        }

        #endregion

        #region Selection Changed

        private ICommand _selectedChangedCommand;

        public ICommand SelectedChangedCommand
        {
            get
            {
                // The parameter must be an IList of SpeciesWithSynonym, the grid's selected items.
                // The picked species replace the working list, and the blank placeholder row is
                // skipped because it has no species.
                return _selectedChangedCommand ?? (_selectedChangedCommand = new RelayCommand(items =>
                {
                    var list = (System.Collections.IList)items;
                    _species.Clear();
                    foreach (SpeciesWithSynonym item in list)
                    {
                        if (item.SpeciesStructure != null)
                        {
                            _species.Add(item.SpeciesStructure);
                        }
                    }
                    RaisePropertyChanged(() => HasSelectedSpecies);
                }));
            }
        }

        #endregion

        /// <summary>
        /// Has any non-null selected species
        /// </summary>
        public bool HasSelectedSpecies
        {
            get
            {
                return _species.Count > 0;
            }
        }

        /// <summary>
        /// This is for last filter for species according to selected taxonomy
        /// </summary>
        public bool HasSelectedTaxonomy
        {
            get
            {
                return _filteredSpecies.Count > 0;
            }
        }

        private int _filteredSpeciesListTypeId;

        private int _selectedSpeciesListTypeId;

        /// <summary>
        /// CanSearch depends on this value, so it is raised too.
        /// </summary>
        public int SelectedSpeciesListTypeId
        {
            get { return _selectedSpeciesListTypeId; }
            set
            {
                if (value == _selectedSpeciesListTypeId) return;
                _selectedSpeciesListTypeId = value;
                RaisePropertyChanged(() => SelectedSpeciesListTypeId);
                RaisePropertyChanged(() => CanSearch);

            }
        }

        private ObservableCollection<IdTextItemModel> _speciesAttributes;
        public ObservableCollection<IdTextItemModel> SpeciesAttributes
        {
            get { return _speciesAttributes; }
        }

        /// <summary>
        /// Collects one entry per list type id from every species list flagged as an attribute.
        /// They are ordered by the type's sort order, then by name, and labelled with the alias
        /// when it is non-empty.
        /// </summary>
        private void LoadSpeciesAttributes()
        {
            var speciesAttributes = _allSpecies
                    .SelectMany(p => p.SpeciesLists)
                    .Where(p => p.IsSpeciesAttribute)
                    .GroupBy(p => p.SpeciesListTypeId)
                    .Select(p => p.First())
                    .OrderBy(p=>p.SpeciesListTypeSortOrder)
                    .ThenBy(x => x.SpeciesListTypeName)
                    .Select(p => new IdTextItemModel { Id = p.SpeciesListTypeId, Text = !string.IsNullOrEmpty(p.SpeciesListTypeAlias) ? p.SpeciesListTypeAlias : p.SpeciesListTypeName });

            // A current choice that is not among the offered attributes is reset to zero, meaning
            // no attribute filter.
            if (!speciesAttributes.Any(p => p.Id == _selectedSpeciesListTypeId))
            {
                _selectedSpeciesListTypeId = 0;
            }

            _speciesAttributes = new ObservableCollection<IdTextItemModel>(speciesAttributes);

        }

        private ObservableCollection<TreeNodeModel> _speciesTreeNodes;

        public ObservableCollection<TreeNodeModel> SpeciesTreeNodes
        {
            get
            {
                return _speciesTreeNodes;
            }
            set
            {
                if (value == _speciesTreeNodes) return;
                _speciesTreeNodes = value;
                // The value must be non-null; HasSpeciesTreeNode follows the new node count.
                HasSpeciesTreeNode = _speciesTreeNodes.Count > 0;
                RaisePropertyChanged(() => SpeciesTreeNodes);
            }
        }

        /// <summary>
        /// for filter the last selected taxonomy with path
        /// </summary>
        private List<TreeNodeModel> _flattenSpeciesNodes = null;

        /// <summary>
        /// Builds fresh nodes for every loaded species, so selections in an earlier tree are
        /// dropped. Each hit and each ancestor id it lists is linked into parent-child chains. The
        /// nodes with the smallest TaxonomyID become the top level.
        /// </summary>
        private void UpdateSpeciesTree()
        {
            var searchedIds = _searchReturned.Select(p => p.SpeciesStructure.Id).ToList();
            
            _flattenSpeciesNodes = _allSpecies.Select(p => new TreeNodeModel { Id = p.Id, Text = StringFormatter.ToDisplayName(p), Data = p, ParentId = p.ParentId }).ToList();

            // Species ids must be unique here, and every ancestor id a species lists must belong
            // to a loaded species.
            var nodesById = _flattenSpeciesNodes.ToDictionary(p => p.Id, p => p);

            var filteredNodes = _flattenSpeciesNodes.Where(p => searchedIds.Contains(p.Id)).ToList();

            // Fix tree
            var template = new Dictionary<int, TreeNodeModel>();

            foreach (var node in filteredNodes)
            {
                if (!template.ContainsKey(node.Id))
                {
                    template.Add(node.Id, node);
                }

                var species = node.Data as SpeciesStructure;
                // Only species that have a direct parent and a non-empty ancestor list are linked
                // upward.
                if (species != null && species.ParentId.HasValue && species.ParentIds.Count > 0)
                {
                    foreach (var parentId in species.ParentIds)
                    {
                        var parent = nodesById[parentId];
                        // find high taxonomy
                        if (parent.ParentId != null)
                        {
                            // register on this parent's parents
                            var parentParent = nodesById[parent.ParentId.Value];

                            // The Contains checks stop a node from being added twice when several
                            // hits share an ancestor.
                            if (!parentParent.Children.Contains(parent))
                                parentParent.Children.Add(parent);

                            parent.Parent = parentParent;
                        }

                        // A hit is attached only to its direct parent; other ancestors are joined
                        // to each other through their own parent links.
                        if (parentId == node.ParentId)
                        {
                            node.Parent = parent;

                            if (!parent.Children.Contains(node))
                                parent.Children.Add(node);
                        }

                        // The template collects hits and ancestors once each, keyed by id.
                        if (!template.ContainsKey(parent.Id))
                            template.Add(parent.Id, parent);
                    }
                }
            }

            filteredNodes = template.Values.ToList();

            // Min over nullable values skips nulls, and with no nodes it gives null, which becomes
            // 0. For example, hits with TaxonomyID 7 and ancestors with 2 and 4 put the nodes with
            // 2 at the top.
            var minTaxonomyID = filteredNodes.Min(p => ((SpeciesStructure)p.Data).TaxonomyID).GetValueOrDefault();

            var treeNodes = filteredNodes.Where(p => ((SpeciesStructure)p.Data).TaxonomyID == minTaxonomyID).ToList();

            Action action = () => SpeciesTreeNodes = new ObservableCollection<TreeNodeModel>(treeNodes);

            if (Application.Current.Dispatcher.Thread.ManagedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                Application.Current.Dispatcher.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Iterates a separate snapshot of the branch, so items can be removed from treeNodes
        /// during the loop; the recursive call passes a copy of the children for the same reason.
        /// </summary>
        private void RemoveTaxonomyBranchThatDoesNotHasAnySpecies(IList<TreeNodeModel> treeNodes, IList<TreeNodeModel> branchTreeNodes, IList<int> searchedSpeciesIds)
        {
            foreach (var item in branchTreeNodes)
            {
                if (item.Data is SpeciesStructure)
                {
                    continue;
                }

                if (!GetFlattenTreeNodes(item.Children).Where(p => searchedSpeciesIds.Contains(p.Id)).Any())
                {
                    treeNodes.Remove(item);
                }
                else
                {
                    RemoveTaxonomyBranchThatDoesNotHasAnySpecies(item.Children, item.Children.ToList(), searchedSpeciesIds);
                }
            }
        }

        private ICommand _filterResultCommand;

        public ICommand FilterResultCommand
        {
            get { return _filterResultCommand ?? (_filterResultCommand = new DelegateCommand<TreeNodeModel>(DoFilterResult)); }
        }

        /// <summary>
        /// Toggles the clicked node as the only tree filter. Clicking a selected node clears the
        /// filter, while clicking another node selects just that one. The grid is then re-sorted
        /// with the new filter.
        /// </summary>
        private void DoFilterResult(TreeNodeModel selectedNode)
        {
            if (selectedNode == null) return;

            var currentSelected = selectedNode.IsSelected;

            // The flat list holds every node from the last search, so this clears selections
            // anywhere in the tree.
            _flattenSpeciesNodes.Where(p => p.IsSelected).ToList().ForEach(p => p.IsSelected = false);

            selectedNode.IsSelected = !currentSelected;

            _filteredSpecies.Clear();
            if (selectedNode.IsSelected)
            {
                // A selected leaf filters to its own species. A node with children filters to all
                // leaf descendants at any depth: for A with a leaf child B and a child C whose
                // child is D, the filter is B and D.
                if (selectedNode.Children.Count == 0)
                {
                    _filteredSpecies.Add((SpeciesStructure)selectedNode.Data);
                }

                var children = GetFlattenTreeNodes(selectedNode.Children).Where(p => p.Children.Count == 0).Select(p => (SpeciesStructure)p.Data);

                _filteredSpecies.AddRange(children);
            }

            RaisePropertyChanged(() => HasSelectedTaxonomy);

            UpdateResults();
        }

        private ICommand _insertResultCommand;

        public ICommand InsertResultCommand
        {
            get { return _insertResultCommand ?? (_insertResultCommand = new DelegateCommand(DoInsertResult)); }
        }

        /// <summary>
        /// Does nothing unless a tree node is selected. Otherwise the tree filter becomes the
        /// species to insert, and it is inserted without asking to close.
        /// </summary>
        private void DoInsertResult()
        {
            if (_flattenSpeciesNodes.FirstOrDefault(p => p.IsSelected) == null)
            {
                return;
            }
            _species.Clear();
            _species.AddRange(_filteredSpecies);
            RaisePropertyChanged(() => HasSelectedSpecies);
            RaisePropertyChanged(() => HasSelectedTaxonomy);
            // In single mode InsertSingle still closes the dialog.
            DoInsert(false);
        }

        /// <summary>
        /// Yields lazily and depth-first, with descendants before the nodes themselves: for A with
        /// child B with child C, the order is C, B, A.
        /// </summary>
        private IEnumerable<TreeNodeModel> GetFlattenTreeNodes(IEnumerable<TreeNodeModel> e)
        {
            return e.SelectMany(c => GetFlattenTreeNodes(c.Children)).Concat(e);
        }

        private ICommand _filterAndInsertResultCommand;

        public ICommand FilterAndInsertResultCommand
        {
            get
            {
                return _filterAndInsertResultCommand ?? (_filterAndInsertResultCommand = new DelegateCommand<TreeNodeModel>(DoFilterAndInsertResultCommand));
            }
        }

        /// <summary>
        /// If the node was already selected, the filter step deselects it, so the insert step finds
        /// no selected node and inserts nothing.
        /// </summary>
        private void DoFilterAndInsertResultCommand(TreeNodeModel selectedNode)
        {
            if (selectedNode == null) return;
            this.DoFilterResult(selectedNode);
            this.DoInsertResult();
        }
    }
}
