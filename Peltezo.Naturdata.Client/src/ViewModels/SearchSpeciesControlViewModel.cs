/*
 * Backs a species search popup. DoSearch loads every species from the repository and can narrow
 * them to one species list. It then filters them by Danish and/or Latin name prefix, synonyms
 * included, and publishes the sorted matches in Results. SelectedChangedCommand records the grid's
 * chosen rows in _species, and InsertCommand hands them to the afterInserted callback. In single
 * mode that is the first row only, followed by closing the popup; in multi mode new rows join a
 * two-column selection first. Initialize or InitializeSingle seeds already-selected species before
 * any insert, and the two sort flags exclude each other and re-sort the last matches when switched
 * on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class SearchSpeciesControlViewModel : NotificationObject
    {
        private readonly ISpeciesRepository _repository;
        private readonly bool _singleSelection;
        private readonly int _listCode;
        private readonly Action<IEnumerable<CurrentSpeciesViewModel>> _afterInserted;
        /// <summary>
        /// Unsorted matches of the last search; ApplySortBy reads only this list, so toggling a
        /// sort flag re-orders without querying the repository again.
        /// </summary>
        private List<SpeciesWithSynonym> _searchReturned = new List<SpeciesWithSynonym>();
        /// <summary>
        /// Danish-culture comparer with ignoreCase true, used for every name ordering in
        /// ApplySortBy.
        /// </summary>
        private readonly StringComparer _dkComparer = StringComparer.Create(new CultureInfo("da-DK"), true);
        private string _dkkeyword;
        private string _latinkeyword;
        private bool _sortByAlphabet;
        private bool _sortBySortOrder;
        private ObservableCollection<CurrentSpeciesViewModel> _firstColumnSources;
        private ObservableCollection<CurrentSpeciesViewModel> _secondColumnSources;
        /// <summary>
        /// Every selected species in insertion order; FirstColumnSources and SecondColumnSources
        /// hold its entries dealt alternately between them.
        /// </summary>
        private readonly List<CurrentSpeciesViewModel> _internalSelectedList = new List<CurrentSpeciesViewModel>();
        private SpeciesStructure _selectedSpecies;
        private bool _hasRecord;
        public Action UiActionAfterInserted { get; set; }
        public Action UiActionAfterSearched { get; set; }
        private readonly Guid _instanceId = Guid.NewGuid();
        private ObservableCollection<SpeciesWithSynonym> _results;
        /// <summary>
        /// Species behind the grid's current selection, replaced whole by SelectedChangedCommand
        /// and read by InsertSingle and InsertMulti.
        /// </summary>
        private List<SpeciesStructure> _species = new List<SpeciesStructure>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchSpeciesControlViewModel"/> class.
        /// </summary>
        public SearchSpeciesControlViewModel(bool singleSelection, int listCode, Action<IEnumerable<CurrentSpeciesViewModel>> afterInserted, ISpeciesRepository repository)
        {
            if (afterInserted == null)
            {
                throw new ArgumentNullException("afterInserted");
            }
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }
            _repository = repository;
            _singleSelection = singleSelection;
            _listCode = listCode;
            _afterInserted = afterInserted;

            // Going through the setter raises the notification and builds Results from the
            // still-empty _searchReturned, so Results is an empty, non-null collection right after
            // construction.
            SortBySortOrder = true;
        }

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        /// <summary>
        /// Appends the given species, then walks the whole selection list dealing entries
        /// alternately: positions 0, 2, 4 go to the first column and 1, 3 to the second. A null
        /// argument leaves everything unchanged.
        /// </summary>
        public void Initialize(List<CurrentSpeciesViewModel> currentSpecies)
        {
            if (currentSpecies == null) { return; }
            _internalSelectedList.AddRange(currentSpecies);
            int count = 0;
            foreach (CurrentSpeciesViewModel c in _internalSelectedList)
            {
                if (count % 2 == 0)
                {
                    FirstColumnSources.Add(c);
                }
                else
                {
                    SecondColumnSources.Add(c);
                }
                count++;
            }
        }
        /// <summary>
        /// Seeds one pre-selected species into the first column only; RegIdentifier stays at its
        /// default here.
        /// </summary>
        public void InitializeSingle(SpeciesStructure speciesStructure)
        {
            if (speciesStructure == null)
            {
                throw new ArgumentNullException("speciesStructure");
            }

            var cc = new CurrentSpeciesViewModel
                         {
                             Identifier = speciesStructure.Id,
                             DisplayName = speciesStructure.ToDisplayName()
                         };
            _internalSelectedList.Add(cc);
            FirstColumnSources.Add(cc);
        }
        public string DkKeyword
        {
            get { return _dkkeyword; }
            set
            {
                if (value == _dkkeyword)
                {
                    return;
                }
                _dkkeyword = value;
                RaisePropertyChanged("DkKeyword");
            }
        }
        public string LatinKeyword
        {
            get { return _latinkeyword; }
            set
            {
                if (value == _latinkeyword)
                {
                    return;
                }
                _latinkeyword = value;
                RaisePropertyChanged("LatinKeyword");
            }
        }
        /// <summary>
        /// Turning this on clears the other flag through its field, so no notification is raised
        /// for SortBySortOrder. Turning it off only stores false and leaves Results in its current
        /// order.
        /// </summary>
        public bool SortByAlphabet
        {
            get { return _sortByAlphabet; }
            set
            {
                if (value == _sortByAlphabet)
                {
                    return;
                }
                _sortByAlphabet = value;
                RaisePropertyChanged(() => SortByAlphabet);
                if (_sortByAlphabet)
                {
                    _sortBySortOrder = false;
                    Results = new ObservableCollection<SpeciesWithSynonym>(ApplySortBy());
                }
            }
        }
        /// <summary>
        /// Mirror of SortByAlphabet: switching on clears _sortByAlphabet silently and rebuilds
        /// Results, while switching off changes nothing else.
        /// </summary>
        public bool SortBySortOrder
        {
            get { return _sortBySortOrder; }
            set
            {
                if (value == _sortBySortOrder)
                {
                    return;
                }
                _sortBySortOrder = value;
                RaisePropertyChanged(() => SortBySortOrder);
                if (_sortBySortOrder)
                {
                    _sortByAlphabet = false;
                    Results = new ObservableCollection<SpeciesWithSynonym>(ApplySortBy());
                }
            }
        }
        public ObservableCollection<CurrentSpeciesViewModel> FirstColumnSources
        {
            get { return _firstColumnSources ?? (_firstColumnSources = new ObservableCollection<CurrentSpeciesViewModel>()); }
            set
            {
                if (value == _firstColumnSources)
                {
                    return;
                }
                _firstColumnSources = value;
                RaisePropertyChanged(() => FirstColumnSources);
            }
        }
        public ObservableCollection<CurrentSpeciesViewModel> SecondColumnSources
        {
            get { return _secondColumnSources ?? (_secondColumnSources = new ObservableCollection<CurrentSpeciesViewModel>()); }
            set
            {
                if (value == _secondColumnSources)
                {
                    return;
                }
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
        /// <summary>
        /// Raises a notification on every set, even when the value is unchanged.
        /// </summary>
        public bool HasRecord
        {
            get { return _hasRecord; }
            set
            {
                _hasRecord = value;
                RaisePropertyChanged(() => HasRecord);
            }
        }
        /// <summary>
        /// Single mode limits the grid to one selected row; otherwise Extended allows several.
        /// </summary>
        public DataGridSelectionMode SelectionMode
        {
            get { return _singleSelection ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended; }
        }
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

        /// <summary>
        /// Each read returns a new RelayCommand around DoSearch.
        /// </summary>
        public ICommand SearchCommand
        {
            get { return new RelayCommand(DoSearch); }
        }
        /// <summary>
        /// In sort-order mode matches are ordered by species Id, with ties broken by Latin name
        /// when no Danish keyword is set and by Danish name otherwise; Ids 7 and 3 come out 3 then
        /// 7. Alphabet mode takes its key from the keywords: a Danish keyword orders by Danish then
        /// Latin name, a Latin keyword alone orders by Latin name, and no keyword orders by Danish
        /// name.
        /// </summary>
        private IEnumerable<SpeciesWithSynonym> ApplySortBy()
        {
            if (SortBySortOrder)
            {
                return _searchReturned.OrderBy(x => x.SpeciesStructure.Id)
                                          .ThenBy(x => string.IsNullOrWhiteSpace(DkKeyword) ? x.LatinName : x.DKName, _dkComparer);
            }
            if (!string.IsNullOrWhiteSpace(DkKeyword))
            {
                return _searchReturned.OrderBy(x => x.DKName, _dkComparer).ThenBy(x => x.LatinName, _dkComparer);
            }
            if (!string.IsNullOrWhiteSpace(LatinKeyword))
            {
                return _searchReturned.OrderBy(x => x.LatinName, _dkComparer);
            }
            return _searchReturned.OrderBy(x => x.DKName, _dkComparer);
        }

        /// <summary>
        /// A listCode of 0 keeps every species. Any other value keeps only species with a list
        /// whose SpeciesListTypeId equals it.
        /// </summary>
        private void DoSearch(object obj)
        {
            var species = _repository.GetAll();
            // A null repository result empties Results but leaves _searchReturned and HasRecord as
            // they were.
            if (species == null)
            {
                Results = new ObservableCollection<SpeciesWithSynonym>();
                return;
            }

            _searchReturned = new List<SpeciesWithSynonym>();
            var availableSpecies = _listCode == 0
                                       ? species.ToList()
                                       : species.Where(x => x.SpeciesLists.Any(p => p.SpeciesListTypeId == _listCode)).ToList();
            // With both keywords set, the Danish filter runs first and the Latin filter then
            // narrows its hits, keeping their already formatted Danish name.
            if (!string.IsNullOrWhiteSpace(DkKeyword))
            {
                foreach (SpeciesStructure item in availableSpecies)
                {
                    string synonym;
                    if (IsMatch(item.DanishName, item.DanishSynonyms, DkKeyword, out synonym))
                    {
                        // When only a synonym matched, it is appended in brackets, e.g. name
                        // "Rødræv" matched through synonym "Ræv" shows as "Rødræv (Ræv)".
                        var formattedDkName = string.IsNullOrWhiteSpace(synonym) ? item.DanishName : item.DanishName + " (" + synonym + ")";
                        _searchReturned.Add(new SpeciesWithSynonym
                        {
                            DKName = formattedDkName,
                            LatinName = item.LatinName,
                            SpeciesStructure = item
                        });
                    }
                }
                if (!string.IsNullOrWhiteSpace(LatinKeyword))
                {
                    var synonymResults = new List<SpeciesWithSynonym>();
                    foreach (SpeciesWithSynonym synonymLatin in _searchReturned)
                    {
                        string subSynonym;
                        if (IsMatch(synonymLatin.LatinName, synonymLatin.SpeciesStructure.LatinSynonyms, LatinKeyword, out subSynonym))
                        {
                            var formattedLatinName = string.IsNullOrWhiteSpace(subSynonym) ? synonymLatin.LatinName : synonymLatin.LatinName + " (" + subSynonym + ")";
                            synonymResults.Add(new SpeciesWithSynonym
                                                   {
                                                       DKName = synonymLatin.DKName,
                                                       LatinName = formattedLatinName,
                                                       SpeciesStructure = synonymLatin.SpeciesStructure
                                                   });
                        }
                    }
                    _searchReturned = synonymResults;
                }
            }
            else if (!string.IsNullOrWhiteSpace(LatinKeyword))
            {
                foreach (SpeciesStructure item in availableSpecies)
                {
                    string synonym;
                    if (IsMatch(item.LatinName, item.LatinSynonyms, LatinKeyword, out synonym))
                    {
                        var formattedLatinName = string.IsNullOrWhiteSpace(synonym) ? item.LatinName : item.LatinName + " (" + synonym + ")";
                        _searchReturned.Add(new SpeciesWithSynonym
                        {
                            DKName = item.DanishName,
                            LatinName = formattedLatinName,
                            SpeciesStructure = item
                        });
                    }
                }
            }
            else
            {
                // No keyword: every species that passed the list filter is returned.
                _searchReturned = availableSpecies.Select(x => new SpeciesWithSynonym { LatinName = x.LatinName, DKName = x.DanishName, SpeciesStructure = x }).ToList();
            }

            // UiActionAfterSearched runs only when at least one real match exists.
            Results = new ObservableCollection<SpeciesWithSynonym>(ApplySortBy());
            if (Results.Count > 0)
            {
                if (UiActionAfterSearched != null)
                {
                    UiActionAfterSearched.Invoke();
                }
            }
            // An empty search leaves one blank placeholder row in Results, and HasRecord false
            // marks it as not real. The row is not in _searchReturned, so a later sort toggle
            // rebuilds Results empty.
            if (Results.Count == 0)
            {
                Results.Add(new SpeciesWithSynonym());
                HasRecord = false;
            }
            else
            {
                HasRecord = true;
            }
        }

        /// <summary>
        /// Prefix test that ignores hyphens and case. Hyphens are stripped from the keyword, and
        /// from the trimmed name or synonym, before an ordinal case-insensitive StartsWith. The
        /// name is tried first; failing that, the first matching synonym is returned through
        /// synonymMatched. Failing both, the keyword is split on commas and every trimmed part must
        /// match on its own. Against "Rødræv", "rø,rødr" fails as a whole, but "rø" and "rødr" each
        /// match. synonymMatched then holds whatever the last part's check produced. A single part
        /// after the split means no match.
        /// </summary>
        private static bool IsMatch(string name, List<string> synonyms, string keyword, out string synonymMatched)
        {
            keyword = keyword.Replace("-", "");
            synonymMatched = string.Empty;
            if (!string.IsNullOrWhiteSpace(name) && name.Replace("-", "").Trim().StartsWith(keyword, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (synonyms != null)
            {
                var synonym = synonyms.FirstOrDefault(x => x.Replace("-", "").Trim().StartsWith(keyword, StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrWhiteSpace(synonym))
                {
                    synonymMatched = synonym;
                    return true;
                }
            }
            var keywords = keyword.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => k.Trim())
                .ToList();
            if (keywords.Count == 1)
            {
                return false;
            }
            foreach (string s in keywords)
            {
                if (!IsMatch(name, synonyms, s.Trim(), out synonymMatched))
                {
                    return false;
                }
            }
            return true;
        }

        public ICommand InsertCommand
        {
            get { return new RelayCommand(DoInsert); }
        }
        /// <summary>
        /// Sends only the first selected species, with RegIdentifier 1, and then closes the popup
        /// through DoCancel, whether or not anything was selected.
        /// </summary>
        private void InsertSingle()
        {
            if (_afterInserted != null)
            {
                var item = _species.FirstOrDefault();
                if (item != null)
                {
                    _afterInserted.Invoke(new List<CurrentSpeciesViewModel>()
                    {
                        new CurrentSpeciesViewModel() { Identifier = item.Id, DisplayName = item.ToDisplayName(), RegIdentifier = 1, SpeciesStructure = item }
                    });
                }
            }
            DoCancel(null);
        }
        private void InsertMulti()
        {
            // RegIdentifier continues from the highest in the selection: with a maximum of 4, new
            // entries get 5, 6 and so on, and an empty selection starts at 1.
            int i = _internalSelectedList.Count == 0 ? 1 : _internalSelectedList.Max(x => x.RegIdentifier) + 1;
            var previousIdentifiers = _internalSelectedList.Select(x => x.Identifier).ToList();
            // Species whose Id is already selected are skipped, so repeating an insert adds
            // nothing twice.
            var species = _species.Where(s => !previousIdentifiers.Contains(s.Id)).ToList();
            // The alternation restarts at 0 for each batch, so the first new entry always goes to
            // the first column whatever the columns' current lengths.
            int count = 0;
            foreach (var item1 in species)
            {
                var tmp = new CurrentSpeciesViewModel
                {
                    Identifier = item1.Id,
                    DisplayName = item1.ToDisplayName(),
                    RegIdentifier = i++,
                    SpeciesStructure = item1
                };
                _internalSelectedList.Add(tmp);
                if (count % 2 == 0)
                {
                    FirstColumnSources.Add(tmp);
                }
                else
                {
                    SecondColumnSources.Add(tmp);
                }
                count++;
            }

            if (_afterInserted != null)
            {
                // The callback receives the whole selection list, earlier entries included, not
                // just this batch; the popup stays open.
                _afterInserted.Invoke(_internalSelectedList);
            }
            if (UiActionAfterInserted != null)
            {
                UiActionAfterInserted.Invoke();
            }
        }
        private void DoInsert(object obj)
        {
            if (_singleSelection)
            {
                InsertSingle();
                return;
            }
            InsertMulti();
        }

        public ICommand CancelCommand
        {
            get { return new RelayCommand(DoCancel); }
        }
        public UIElement TriggerElement { get; set; }
        /// <summary>
        /// Removes this popup by its instance id, then moves keyboard focus to the element after
        /// TriggerElement when one is set.
        /// </summary>
        private void DoCancel(object obj)
        {
            AppWindowHelper.RemovePopupControl(_instanceId);
            if (TriggerElement == null)
            {
                return;
            }
            var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
            TriggerElement.MoveFocus(tRequest);
        }
        public ICommand SelectedChangedCommand
        {
            get
            {
                // The command parameter is cast to IList, and every row in it is read as
                // SpeciesWithSynonym; the previous selection is discarded, not merged.
                return new RelayCommand(items =>
                {
                    var results = (System.Collections.IList)items;
                    _species = new List<SpeciesStructure>();
                    foreach (SpeciesWithSynonym res in results)
                    {
                        _species.Add(res.SpeciesStructure);
                    }
                });
            }
        }
    }
}
