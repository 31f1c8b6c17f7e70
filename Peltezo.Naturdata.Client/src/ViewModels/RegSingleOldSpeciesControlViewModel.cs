/*
 * Backs a registration control where the user picks one species, optionally qualified by an area
 * code, a frequency code or number, and a registration type. Species come from a static list
 * shared by all instances, loaded once from the species repository and emptied by Release. Code
 * lists are fetched from the code-list repository on the first getter read with a nonzero list id.
 * Each change to a selected code or type copies the current qualifiers onto SelectedOldSpecies
 * through UpdateDisplayName, and GetSelectedValue turns that object into a SpeciesRegStructure.
 * Picking an area or frequency code also asks the trigger manager to fire any rule tied to that
 * code.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;

    using Peltezo.Naturdata.Client.Helpers;
    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Domain;
    using Peltezo.Naturdata.Domain.Metadata;

    public class RegSingleOldSpeciesControlViewModel : RegControlViewModelBase, ITriggerable
    {
        /// <summary>
        /// Fills the shared species list before any lookup by id, such as the one
        /// ApplyDefaultValues makes on copies built by CreateCopyWithoutValue.
        /// </summary>
        protected RegSingleOldSpeciesControlViewModel()
        {
            this.LoadAllSpecies();
        }

        /// <summary>
        /// Static, so one list serves every instance; it is filled by the first constructor or
        /// search that finds it empty and emptied again by Release.
        /// </summary>
        private static List<SpeciesStructure> AllSpecies = new List<SpeciesStructure>();

        /// <summary>
        /// Field initializers run before the constructor body, so these three are resolved in time
        /// for LoadAllSpecies.
        /// </summary>
        private readonly ICodeListRepository _repository = IoC.Container.Current.Resolve<ICodeListRepository>();
        private readonly ISpeciesRepository _speciesRepo = IoC.Container.Current.Resolve<ISpeciesRepository>();
        private readonly VbvTriggerManager _triggerManager = IoC.Container.Current.Resolve<VbvTriggerManager>();

        private ObservableCollection<CodeStructure> _arealCodeList;

        private ObservableCollection<CodeStructure> _regTypeCodeList;

        private CodeStructure _selectedRegtype;

        /// <summary>
        /// Species list type id, passed to the search dialog and used by ApplyDefaultValues to find
        /// the species that belong to this control.
        /// </summary>
        public int CodeList { get; set; }

        /// <summary>
        /// Code list id for areas; 0 means no area list, which keeps ArealCodeList null and hides
        /// the area choice.
        /// </summary>
        public int ArealCodeListCode { get; set; }

        public int FrequencyCodeListCode { get; set; }

        /// <summary>
        /// Null or 0 means no registration type list, so RegTypeCodeList stays null.
        /// </summary>
        public int? SpeciesRegTypeIdentifier { get; set; }

        /// <summary>
        /// The repository is called only when the list is empty, so repeated construction reuses
        /// one load; the count check runs under a lock on the list.
        /// </summary>
        private void LoadAllSpecies()
        {
            lock (AllSpecies)
            {
                if (AllSpecies.Count == 0)
                {
                    AllSpecies = _speciesRepo.GetAll();
                }
            }
        }

        /// <summary>
        /// Linear scan of the shared list; returns null when no species has the id.
        /// </summary>
        private SpeciesStructure GetSpeciesById(int id)
        {
            var result = AllSpecies.FirstOrDefault(p => p.Id == id);
            return result;
        }

        /// <summary>
        /// Empties the shared list for every instance, not just this one, and asks the code-list
        /// repository to clear its cache.
        /// </summary>
        public override void Release()
        {
            lock (AllSpecies)
            {
                if (AllSpecies.Count > 0)
                {
                    AllSpecies.Clear();
                }
            }

            this._repository.ClearCache();
        }

        public ObservableCollection<CodeStructure> ArealCodeList
        {
            get
            {
                // Loaded once, on the first read with a nonzero id; while the id is 0 this returns
                // null each time and IsArealVisible is false.
                if (this._arealCodeList == null && this.ArealCodeListCode != 0)
                {
                    this._arealCodeList = new ObservableCollection<CodeStructure>(this._repository.GetByCodeListId(this.ArealCodeListCode));
                }

                return this._arealCodeList;
            }

            set
            {
                if (value == this._arealCodeList)
                {
                    return;
                }

                this._arealCodeList = value;
                this.RaisePropertyChanged(() => this.ArealCodeList);
            }
        }

        public ObservableCollection<CodeStructure> RegTypeCodeList
        {
            get
            {
                // Loaded only when the identifier has a value other than 0; otherwise null is
                // returned and IsRegtypeVisible is false. There is no setter, so no change notice
                // is ever raised for this list.
                if (this._regTypeCodeList == null)
                {
                    if (this.SpeciesRegTypeIdentifier != null)
                    {
                        if (this.SpeciesRegTypeIdentifier.Value != 0)
                        {
                            this._regTypeCodeList = new ObservableCollection<CodeStructure>(this._repository.GetByCodeListId(this.SpeciesRegTypeIdentifier.Value));
                        }
                    }
                }

                return this._regTypeCodeList;
            }
        }

        public bool IsRegtypeVisible
        {
            get
            {
                return this.RegTypeCodeList != null && this.RegTypeCodeList.Count > 0;
            }
        }

        public CodeStructure SelectedRegtype
        {
            get
            {
                return this._selectedRegtype;
            }

            set
            {
                if (this._selectedRegtype == value)
                {
                    return;
                }

                this._selectedRegtype = value;
                // Writes all current qualifiers onto SelectedOldSpecies; does nothing when no
                // species is selected.
                this.UpdateDisplayName();

                this.RaisePropertyChanged(() => this.SelectedRegtype);
                this.RaisePropertyChanged(() => this.IsUpdateVisible);
            }
        }

        /// <summary>
        /// When set, IsExistSpecies checks the number rule and ignores the frequency code rule.
        /// </summary>
        public bool IsFrequencyNumberVisible { get; set; }

        private string _hyppighedLabel;

        public string HyppighedLabel
        {
            get
            {
                // Falls back to the fixed label when none was set or it is empty.
                if (!(string.IsNullOrEmpty(this._hyppighedLabel)))
                {
                    return _hyppighedLabel;
                }

                return "Hyppighed";
            }

            set
            {
                this._hyppighedLabel = value;
            }
        }

        private string _hyppighedPostLabel;

        public string HyppighedPostLabel
        {
            get
            {
                return this._hyppighedPostLabel;
            }

            set
            {
                this._hyppighedPostLabel = value;
            }
        }

        private int? _hyppighed;

        public int? Hyppighed
        {
            get
            {
                return this._hyppighed;
            }

            set
            {
                if (this._hyppighed == value)
                {
                    return;
                }

                // The number is not copied to SelectedOldSpecies here; it reaches it on the next
                // UpdateDisplayName, for instance from GetSelectedValue.
                this._hyppighed = value;
                this.RaisePropertyChanged(() => this.Hyppighed);
                this.RaisePropertyChanged(() => this.IsExistSpecies);
            }
        }

        /// <summary>
        /// Number rule when IsFrequencyNumberVisible is set, else the code rule when a frequency
        /// list is shown, else true. E.g. RuleNoSpeciesNumber "0,99" with Hyppighed 0 gives false,
        /// with Hyppighed 3 gives true.
        /// </summary>
        public bool IsExistSpecies
        {
            get
            {
                if (this.IsFrequencyNumberVisible)
                {
                    return this.IsExistSpeciesBasedOnHyppighed;
                }

                if (this.IsFrequencyCodeVisible)
                {
                    return this.IsExistSpeciesBasedOnHyppighedCode;
                }

                return true;
            }
        }

        public bool IsArealVisible
        {
            get
            {
                return this.ArealCodeList != null && this.ArealCodeList.Count > 0;
            }
        }

        public bool IsFrequencyCodeVisible
        {
            get
            {
                return this.FrequencyCodeList != null && this.FrequencyCodeList.Count > 0;
            }
        }

        public bool IsUpdateVisible
        {
            get
            {
                // True when any of the three code lists has entries; the read may load those
                // lists.
                return this.IsArealVisible || this.IsFrequencyCodeVisible || this.IsRegtypeVisible;
            }
        }

        public CodeStructure SelectedArealCode
        {
            get
            {
                return this._selectedArealCode;
            }

            set
            {
                if (value == this._selectedArealCode)
                {
                    return;
                }

                this._selectedArealCode = value;
                this.UpdateDisplayName();
                this.RaisePropertyChanged(() => this.SelectedArealCode);

                // Fires only for a real selection, so clearing in ResetValues triggers nothing;
                // the rule is looked up by this control's Identifier and the chosen code id.
                if (this._selectedArealCode != null)
                {
                    this._triggerManager.TriggerIfHasRule(this.Identifier, this._selectedArealCode.Id, true);
                }
            }
        }

        private ObservableCollection<CodeStructure> _frequencyCodeList;

        public ObservableCollection<CodeStructure> FrequencyCodeList
        {
            get
            {
                if (this._frequencyCodeList == null && this.FrequencyCodeListCode != 0)
                {
                    this._frequencyCodeList = new ObservableCollection<CodeStructure>(this._repository.GetByCodeListId(this.FrequencyCodeListCode));
                }

                return this._frequencyCodeList;
            }

            set
            {
                if (value == this._frequencyCodeList)
                {
                    return;
                }

                this._frequencyCodeList = value;
                this.RaisePropertyChanged(() => this.FrequencyCodeList);
            }
        }

        private CodeStructure _selectedFrequencyCode;

        public CodeStructure SelectedFrequencyCode
        {
            get
            {
                return this._selectedFrequencyCode;
            }

            set
            {
                if (value == this._selectedFrequencyCode)
                {
                    return;
                }

                this._selectedFrequencyCode = value;
                this.UpdateDisplayName();
                this.RaisePropertyChanged(() => this.SelectedFrequencyCode);
                this.RaisePropertyChanged(() => this.IsExistSpecies);

                // Same as for the area code: a rule is looked up only when a frequency code is
                // chosen, not when the selection is cleared.
                if (this._selectedFrequencyCode != null)
                {
                    this._triggerManager.TriggerIfHasRule(this.Identifier, this._selectedFrequencyCode.Id, true);
                }
            }
        }

        public bool ShouldReadOnly
        {
            get
            {
                // Read-only when ApplyDefaultValues fixed the species (it sets IsHideSearchButton)
                // or when IsReadOnly is set.
                return this.IsHideSearchButton || this.IsReadOnly;
            }
        }

        public bool IsHideSearchButton { get; set; }

        public bool IsShowSearchButton
        {
            get
            {
                return !this.IsHideSearchButton;
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                // A new command object is built on every read.
                return new RelayCommand(this.DoSearch);
            }
        }

        /// <summary>
        /// Shows the species search view through ShowDialog. The callback takes the first result,
        /// if any, as a fresh OldSpeciesView, so qualifiers copied onto the old one are not carried
        /// over until UpdateDisplayName runs again.
        /// </summary>
        private void DoSearch(object obj)
        {
            var searchViewModel = new SpeciesSearchViewModel(this.IsSingle, this.CodeList, (result) =>
                {
                    var scolls = result.Select(x => new OldSpeciesView() { Identifier = x.Identifier, Name = x.DisplayName }).ToList();
                    this.SelectedOldSpecies = scolls.FirstOrDefault();
                }, null, IoC.Container.Current.Resolve<ISpeciesRepository>());
            // An existing selection is looked up in the shared list and passed to the dialog as
            // its starting selection.
            if (this.SelectedOldSpecies != null)
            {
                // Reloads the shared list in case Release emptied it after this instance was
                // built.
                this.LoadAllSpecies();
                var species = this.GetSpeciesById(this.SelectedOldSpecies.Identifier);
                searchViewModel.Initialize(new List<CurrentSpeciesViewModel>()
                                               {
                                                   new CurrentSpeciesViewModel()
                                                       {
                                                           Identifier = species.Id,
                                                           DisplayName = species.ToDisplayName()
                                                       }
                                               });
            }

            // The command parameter is handed on only when it is a UIElement; otherwise null is
            // set.
            searchViewModel.TriggerElement = obj as UIElement;
            var view = IoC.Container.Current.Resolve<IView<SpeciesSearchViewModel>>();
            view.SetContext(searchViewModel);
            view.ShowDialog();
        }

        public OldSpeciesView SelectedOldSpecies
        {
            get
            {
                return this._selectedOldSpecies;
            }

            // Replacing the species does not call UpdateDisplayName, so the new object holds no
            // qualifiers until a code, the type or GetSelectedValue refreshes it.
            set
            {
                if (value == this._selectedOldSpecies)
                {
                    return;
                }

                this._selectedOldSpecies = value;
                this.RaisePropertyChanged(() => this.SelectedOldSpecies);
                this.RaisePropertyChanged(() => this.IsSpeciesIconVisible);
            }
        }

        public bool IsSpeciesIconVisible
        {
            get
            {
                return this.SelectedOldSpecies != null;
            }
        }

        /// <summary>
        /// A code with Id 0 counts as no choice: its name becomes empty and its code null. E.g. an
        /// area code with Id 0 gives ArealName "" and ArealCode null, while Id 12 gives ArealCode
        /// 12 and its name.
        /// </summary>
        private void UpdateDisplayName()
        {
            if (this.SelectedOldSpecies == null)
            {
                return;
            }

            var arealName = this.SelectedArealCode == null || this.SelectedArealCode.Id == 0 ? string.Empty : this.SelectedArealCode.Name;
            var arealCode = this.SelectedArealCode != null && this.SelectedArealCode.Id != 0 ? (int?)this.SelectedArealCode.Id : null;

            var frequencyName = this.SelectedFrequencyCode == null || this.SelectedFrequencyCode.Id == 0 ? string.Empty : this.SelectedFrequencyCode.Name;
            var frequencyCode = this.SelectedFrequencyCode != null && this.SelectedFrequencyCode.Id != 0 ? (int?)this.SelectedFrequencyCode.Id : null;

            var regTypeCode = this.SelectedRegtype != null && this.SelectedRegtype.Id != 0 ? (int?)this.SelectedRegtype.Id : null;
            var regtypeName = this.SelectedRegtype == null || this.SelectedRegtype.Id == 0 ? string.Empty : this.SelectedRegtype.Name;

            this.SelectedOldSpecies.ArealName = arealName;
            this.SelectedOldSpecies.ArealCode = arealCode;
            this.SelectedOldSpecies.FrequencyName = frequencyName;
            this.SelectedOldSpecies.FrequencyCode = frequencyCode;
            this.SelectedOldSpecies.Hyppighed = this.Hyppighed;
            this.SelectedOldSpecies.RegtypeCode = regTypeCode;
            this.SelectedOldSpecies.RegtypeName = regtypeName;
        }

        /// <summary>
        /// Copies configuration only, not selections. The copy's constructor loads the species
        /// list, ApplyCommonValues runs on the copy, and ApplyDefaultValues may then preselect a
        /// species.
        /// </summary>
        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            var result = new RegSingleOldSpeciesControlViewModel()
                             {
                                 CodeList = this.CodeList,
                                 SpeciesRegTypeIdentifier = this.SpeciesRegTypeIdentifier,
                                 ArealCodeListCode = this.ArealCodeListCode,
                                 FrequencyCodeListCode = this.FrequencyCodeListCode,
                                 IsFrequencyNumberVisible = this.IsFrequencyNumberVisible,
                                 RuleNoSpeciesKode = this.RuleNoSpeciesKode,
                                 RuleNoSpeciesNumber = this.RuleNoSpeciesNumber,
                                 HyppighedLabel = this.HyppighedLabel,
                                 HyppighedPostLabel = this.HyppighedPostLabel,
                                 IsEditable = this.IsEditable
                             };
            this.ApplyCommonValues(result);
            result.ApplyDefaultValues();
            return result;
        }

        /// <summary>
        /// Refreshes SelectedOldSpecies from the current choices first, so a Hyppighed entered
        /// after the last code change is included; a species must be selected.
        /// </summary>
        public SpeciesRegStructure GetSelectedValue()
        {
            this.UpdateDisplayName();

            return new SpeciesRegStructure()
                       {
                           SpeciesIdentifier = this.SelectedOldSpecies.Identifier,
                           SpeciesRegTypeIdentifier = this.SelectedOldSpecies.RegtypeCode,
                           RegDefinitionIdentifier = this.Identifier,
                           AreaCodeIdentifier = this.SelectedOldSpecies.ArealCode,
                           FrequencyCode = this.SelectedOldSpecies.FrequencyCode,
                           FrequencyOfMeasure = this.SelectedOldSpecies.Hyppighed
                       };
        }

        /// <summary>
        /// Each cleared code runs UpdateDisplayName on the species still selected before the
        /// species itself is cleared; ApplyDefaultValues may then choose a default or the only
        /// species again.
        /// </summary>
        public override void ResetValues()
        {
            this.SelectedArealCode = null;
            this.SelectedFrequencyCode = null;
            this.SelectedRegtype = null;
            this.SelectedOldSpecies = null;
            this.Hyppighed = null;

            this.ApplyDefaultValues();
        }

        /// <summary>
        /// Prefers the species whose id is DefaultSelectedCode; otherwise selects the only species
        /// of the CodeList type. Either way the search button is hidden, which also makes the
        /// control read-only through ShouldReadOnly.
        /// </summary>
        public override void ApplyDefaultValues()
        {
            var spec = this.GetSpeciesById(this.DefaultSelectedCode);
            if (spec != null)
            {
                this.SelectedOldSpecies = new OldSpeciesView()
                                              {
                                                  Identifier = spec.Id,
                                                  Name = spec.ToDisplayName()
                                              };
            }

            // Also true for a species chosen before this call, not only for the default just set.
            if (this.SelectedOldSpecies != null)
            {
                this.IsHideSearchButton = true;
                return;
            }

            // E.g. with one species listed under type CodeList it is chosen; with two or none
            // nothing is chosen and the search button stays visible.
            var speciesList = AllSpecies.Where(x => x.SpeciesLists.Any(sl => sl.SpeciesListTypeId == this.CodeList)).ToList();
            if (speciesList.Count == 1)
            {
                this.SelectedOldSpecies = new OldSpeciesView()
                                              {
                                                  Identifier = speciesList[0].Id,
                                                  Name = speciesList[0].ToDisplayName()
                                              };
                this.IsHideSearchButton = true;
            }
        }

        /// <summary>
        /// Comma-separated frequency code ids that mean no species; entries are compared as exact
        /// strings, so "1,2" matches 2 but "1, 2" does not.
        /// </summary>
        public string RuleNoSpeciesKode { get; set; }

        /// <summary>
        /// Comma-separated numbers compared the same way against Hyppighed.
        /// </summary>
        public string RuleNoSpeciesNumber { get; set; }

        /// <summary>
        /// True when no rule is set; false when a rule is set but no number entered; otherwise true
        /// only if the number matches no entry. E.g. rule "0" gives false for 0 and true for 5.
        /// </summary>
        public bool IsExistSpeciesBasedOnHyppighed
        {
            get
            {
                if (string.IsNullOrEmpty(this.RuleNoSpeciesNumber))
                {
                    return true;
                }

                if (!this._hyppighed.HasValue)
                {
                    return false;
                }

                return RuleNoSpeciesNumber.Split(Convert.ToChar(",")).All(specialNumber => !specialNumber.Equals(this._hyppighed.Value.ToString()));
            }
        }

        public bool IsExistSpeciesBasedOnHyppighedCode
        {
            get
            {
                if (string.IsNullOrEmpty(this.RuleNoSpeciesKode))
                {
                    return true;
                }

                // A frequency code with Id 0 counts as no code, so with a rule set the result is
                // false.
                if (this._selectedFrequencyCode == null || this._selectedFrequencyCode.Id == 0)
                {
                    return false;
                }

                var code = this._selectedFrequencyCode.Id;
                return RuleNoSpeciesKode.Split(Convert.ToChar(",")).All(specialCode => !specialCode.Equals(code.ToString()));
            }
        }

        private Domain.CodeStructure _selectedArealCode;

        private OldSpeciesView _selectedOldSpecies;

        /// <summary>
        /// An area code from a shown list wins over a frequency code from a shown list; 0 when
        /// neither applies.
        /// </summary>
        public int SelectedValue
        {
            get
            {
                if (this.IsArealVisible && this.SelectedArealCode != null)
                {
                    return this.SelectedArealCode.Id;
                }

                if (this.IsFrequencyCodeVisible && this.SelectedFrequencyCode != null)
                {
                    return this.SelectedFrequencyCode.Id;
                }

                return 0;
            }
        }
    }
}
