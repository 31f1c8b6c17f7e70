/*
 * Keeps the list of species chosen for one registration field, together with each species' area,
 * frequency and registration-type codes, which come from code lists loaded lazily by id. Species
 * enter through a search dialog, a configured default species, or moves from another area. They
 * leave through a confirmed delete or a move out of the main area. The view reports its selected
 * grid rows through SelectedItemsChangedCommand into _selectedItems, and that list drives bulk
 * updates, moves and the update-enabled state. A subscription made in the constructor toggles the
 * move buttons, and Release undoes it and clears the code-list cache. SelectedValues turns the
 * list into SpeciesRegStructure records.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.ViewModels
{
	public class RegOldSpeciesControlViewModel : RegControlViewModelBase
	{
		/// <summary>
		/// Field initializers run before the constructor body, so _eventAggregator is already
		/// resolved when the constructor subscribes to the area event.
		/// </summary>
		private readonly ICodeListRepository _repository = Container.Current.Resolve<ICodeListRepository>();
		private readonly ISpeciesRepository _speciesRepo = Container.Current.Resolve<ISpeciesRepository>();
		private readonly IDialogService _dialogService = Container.Current.Resolve<IDialogService>();
		private readonly IEventAggregator _eventAggregator = Container.Current.Resolve<IEventAggregator>();
		/// <summary>
		/// Both caches stay null until a getter reads them while a non-zero list id is set; after
		/// that they hold the loaded list.
		/// </summary>
		private ObservableCollection<CodeStructure> _arealCodeList;
		private ObservableCollection<CodeStructure> _regTypeCodeList;
		private readonly ICommand _changeTemporaryStatusCommand;
		private readonly ICommand _moveCommand;
		private readonly ICommand _removeCommand;
		private readonly ICommand _selectedItemChangedCommand;
		private readonly SubscriptionToken _areaSubscriptionToken;
		private CodeStructure _selectedRegtype;
		/// <summary>
		/// Rebuilt from scratch on every selection change, so it mirrors the view's current
		/// selection; it is null until the first selection arrives, which disables update and move.
		/// </summary>
		private List<OldSpeciesView> _selectedItems;
		/// <summary>
		/// Passed to the species search dialog and carried over by CreateCopyWithoutValue.
		/// </summary>
		public int CodeList { get; set; }

		/// <summary>
		/// A value of 0 means no list, so the matching collection stays null and its visibility
		/// flag stays false.
		/// </summary>
		public int ArealCodeListCode { get; set; }
		public int FrequencyCodeListCode { get; set; }
		public int? SpeciesRegTypeIdentifier { get; set; }
		/// <summary>
		/// Copied into each OldSpeciesView when that row is created; rows that already exist keep
		/// the value they got at creation.
		/// </summary>
		public bool IsFrequencyNumberVisible { get; set; }

		public bool HasShowSpecies
		{
			get
			{
				// A null list and an empty list both count as no species.
				if (SelectedOldSpecies == null)
					return false;
				return SelectedOldSpecies.Count > 0;
			}
		}

		public bool HasShowHyppighed
		{
			// All three must hold: at least one species, multi mode, and a visible frequency
			// number. Validate requires Hyppighed values under the same mode conditions.
			get { return HasShowSpecies && IsMulti && IsFrequencyNumberVisible; }
		}

		public RegOldSpeciesControlViewModel()
		{
			// Flips the flag on the row passed as the command parameter.
			_changeTemporaryStatusCommand = new DelegateCommand<OldSpeciesView>(view => view.TemporaryIncompleted = !view.TemporaryIncompleted);

			// Only this flag is set; the other button flags default to false, so the start state
			// matches the zero-count case of DisplayAreaSupportButtons.
			this.ShowNoButtonLabel = true;
			// The token is kept so Release can unsubscribe this handler.
			_areaSubscriptionToken = _eventAggregator.GetEvent<SubActivityWithSubAreaChangedEvent>().Subscribe(DisplayAreaSupportButtons);

            
			_moveCommand = new DelegateCommand<object>(DoMoveCommand);

            _removeCommand = new DelegateCommand<OldSpeciesView>(DoRemove);

            _selectedItemChangedCommand = new DelegateCommand<object>(items =>
				{
					// The parameter is taken as the view's selected-items IList, and each element
					// is cast to OldSpeciesView.
					var newItems = (System.Collections.IList) items;
					_selectedItems = new List<OldSpeciesView>();
                    foreach (var newItem in newItems)
                    {
                        _selectedItems.Add((OldSpeciesView)newItem);
                    }
				    // The selection count feeds IsUpdateEnabled, so the binding is refreshed here.
				    RaisePropertyChanged(() => IsUpdateEnabled);
				});
		}

		private void DoMoveCommand(object button)
		{
			// Nothing is published when no rows are selected.
			if (_selectedItems == null || _selectedItems.Count == 0)
				return;

			// The command parameter carries the target as text. For example, a parameter of "2"
			// gives Where = 2.
			var where = int.Parse(button.ToString());

			// Each display name is cut at the first " | ", so "Name | extra" is sent as "Name".
			// FromRegId tells receivers which control the species came from.
			var data = new SpeciesMovedEventData
			{
				Where = where,

				SpeciesBeingMoveds = _selectedItems.Select(
					x => new SpeciesMovedEventData.SpeciesBeingMoved
					{
						Identifier = x.Identifier, DisplayName = x.DisplayName.Split(new[] {" | "}, StringSplitOptions.None)[0]
					}).ToList(),

				FromRegId = Id
			};

			_eventAggregator.GetEvent<SpeciesMovedEvent>().Publish(data);
		}

		/// <summary>
		/// Maps the number of sub-activities with sub-areas to the move buttons. 0 shows only the
		/// label, 1 shows Button1, and 2 shows Button1, Button2 and Button12. Any other value,
		/// negative ones included, shows only ShowAllButton.
		/// </summary>
		private void DisplayAreaSupportButtons(int subActivityCount)
		{
			switch (subActivityCount)
			{
				case 0:
                    this.ShowNoButtonLabel = true;
                    this.ShowAllButton = false;
                    this.ShowButton1 = false;
                    this.ShowButton2 = false;
                    this.ShowButton12 = false;
					break;
				case 1:
					this.ShowNoButtonLabel = false;
					this.ShowButton1 = true;
                    this.ShowButton2 = false;
                    this.ShowAllButton = false;
                    this.ShowButton12 = false;
					break;
				case 2:
                    this.ShowNoButtonLabel = false;
                    this.ShowButton1 = true;
				    this.ShowButton2 = true;
                    this.ShowButton12 = true;
                    this.ShowAllButton = false;
					break;
				default:
					this.ShowNoButtonLabel = false;
					this.ShowButton1 = false;
					this.ShowButton2 = false;
					this.ShowButton12 = false;
					this.ShowAllButton = true;
					break;
			}
		}

		public ObservableCollection<CodeStructure> ArealCodeList
		{
            get
            {
                // Loads once, on the first read after ArealCodeListCode becomes non-zero. A read
                // made while the code is 0 returns null and does not block a later load.
                if (_arealCodeList == null && ArealCodeListCode != 0)
                {
                    _arealCodeList = new ObservableCollection<CodeStructure>(_repository.GetByCodeListId(ArealCodeListCode));
                }
                return _arealCodeList;
            }
			set
			{
				// This setter raises only ArealCodeList, so visibility bindings are not told of
				// the change.
				if (value == _arealCodeList)
					return;
				_arealCodeList = value;
				RaisePropertyChanged("ArealCodeList");
			}
		}

		public ObservableCollection<CodeStructure> RegTypeCodeList
		{
			get
			{
                // The list is loaded only for a non-zero identifier; both null and 0 leave it
                // null.
                if (_regTypeCodeList == null && SpeciesRegTypeIdentifier.HasValue)
				    if (SpeciesRegTypeIdentifier.Value != 0)
                        _regTypeCodeList = new ObservableCollection<CodeStructure>(_repository.GetByCodeListId(SpeciesRegTypeIdentifier.Value));
				return _regTypeCodeList;
			}
		}

		public bool IsRegtypeVisible
		{
			// Reading this triggers the lazy load. It is true only when the list exists and has
			// entries.
			get { return (RegTypeCodeList != null && RegTypeCodeList.Count > 0); }
		}

		public CodeStructure SelectedRegtype
		{
			get
			{
				return _selectedRegtype;
			}
			set
			{
				if (_selectedRegtype == value)
					return;
				_selectedRegtype = value;
				RaisePropertyChanged(() => SelectedRegtype);
                // Raised alongside the selection so the update area's visibility binding is
                // refreshed.
                RaisePropertyChanged(() => IsUpdateVisible);
			}
		}

		public bool IsArealVisible
		{
			// Reading this triggers the lazy area-list load; an empty list counts as not visible.
			get { return(ArealCodeList!=null && ArealCodeList.Count>0);  }
		}

		public bool IsFrequencyCodeVisible
		{
            get { return (FrequencyCodeList != null && FrequencyCodeList.Count > 0); }
		}

		public bool IsUpdateVisible
		{
			// True when any of the three code lists has entries.
			get { return (IsArealVisible || IsFrequencyCodeVisible || IsRegtypeVisible); }
		}

        CodeStructure selectedArealCode;
        public CodeStructure SelectedArealCode
		{
			get { return selectedArealCode; }
			set
			{
                if (value == selectedArealCode)
					return;

                selectedArealCode = value;
				RaisePropertyChanged("SelectedArealCode");
				RaisePropertyChanged("IsUpdateEnabled");
			}
		}

        ObservableCollection<CodeStructure> _frequencyCodeList;
		public ObservableCollection<CodeStructure> FrequencyCodeList
		{
            get 
            {
                // Loaded the same way as the area list, on the first read after a non-zero
                // FrequencyCodeListCode is set.
                if (_frequencyCodeList == null && FrequencyCodeListCode != 0)
                {
                    _frequencyCodeList = new ObservableCollection<CodeStructure>(_repository.GetByCodeListId(FrequencyCodeListCode));
                }
                return _frequencyCodeList;
            }
			set
			{
				if (value == _frequencyCodeList)
					return;

				_frequencyCodeList = value;
                RaisePropertyChanged("FrequencyCodeList");
				// A new list can change IsFrequencyCodeVisible and therefore IsUpdateVisible.
				RaisePropertyChanged("IsUpdateVisible");
			}
		}

        CodeStructure _selectedFrequencyCode;

		public CodeStructure SelectedFrequencyCode
		{
			get { return _selectedFrequencyCode; }
			set
			{
                if (value == _selectedFrequencyCode)
					return;

                _selectedFrequencyCode = value;
				RaisePropertyChanged("SelectedFrequencyCode");
				RaisePropertyChanged("IsUpdateEnabled");
			}
		}

        /// <summary>
        /// Some paths replace the whole collection through this setter, which raises all dependent
        /// properties. Other paths edit it in place and must raise those dependents themselves.
        /// </summary>
        ObservableCollection<OldSpeciesView> _selectedOldSpecies;
        public ObservableCollection<OldSpeciesView> SelectedOldSpecies
        {
            get { return _selectedOldSpecies; }
            set
            {
                if (value == _selectedOldSpecies)
                    return;

                _selectedOldSpecies = value;
                RaisePropertyChanged("SelectedOldSpecies");
                RaisePropertyChanged("HasShowSpecies");
                RaisePropertyChanged("HasShowHyppighed");
                RaisePropertyChanged("TotalSelectedOldSpeciesText");
            }
		}

        public string TotalSelectedOldSpeciesText
        {
            get
            {
                // For example, three species give "Antal valgte arter: 3"; a null or empty list
                // gives an empty string.
                if (_selectedOldSpecies != null && _selectedOldSpecies.Count > 0)
                {
                    return string.Format("Antal valgte arter: {0}", _selectedOldSpecies.Count);
                }

                return string.Empty;
            }
        }

        public ICommand SearchCommand
		{
            get
            {
                // Each read of the property builds a new command object.
                return new RelayCommand(DoSearch, null);
            }
		}

        public ICommand ChangeTemporaryStatusCommand
        {
            get { return _changeTemporaryStatusCommand; }
        }

        void DoSearch(object obj)
        {
            // On the first search the results become the list. Later, only results whose
            // Identifier is not yet present are appended. For example, a current list {1,2} with
            // results {2,3} becomes {1,2,3}. The collection is replaced through the setter so
            // dependents are notified, and nothing changes if every result is already present.
            Action<IEnumerable<CurrentSpeciesViewModel>> searchAction = result =>
                                   {
                                       if (SelectedOldSpecies == null)
                                       {
                                           SelectedOldSpecies = new ObservableCollection<OldSpeciesView>(result.Select(x => new OldSpeciesView
                                                {
                                                    Identifier = x.Identifier,
                                                    Name = x.DisplayName,
                                                    RegIdentifier = x.RegIdentifier,
                                                    IsFrequencyNumberVisible = IsFrequencyNumberVisible,
                                                    IsFrequencyCodeVisible = IsFrequencyCodeVisible,
                                                    RuleNoSpeciesNumber=RuleNoSpeciesNumber,
                                                    RuleNoSpeciesKode=RuleNoSpeciesKode
                                                }));
                                       }
                                       else
                                       {
                                           var oldids = SelectedOldSpecies.Select(x => x.Identifier).ToList();

                                           var notInOldList = result.Where(x => !oldids.Contains(x.Identifier)).Select(
                                               x => new OldSpeciesView()
                                               {
                                                   Identifier = x.Identifier,
                                                   Name = x.DisplayName,
                                                   RegIdentifier = x.RegIdentifier,
                                                   IsFrequencyNumberVisible = IsFrequencyNumberVisible,
                                                   IsFrequencyCodeVisible = IsFrequencyCodeVisible,
                                                   RuleNoSpeciesNumber = RuleNoSpeciesNumber,
                                                   RuleNoSpeciesKode = RuleNoSpeciesKode
                                               }).ToList();

                                           if (notInOldList.Count > 0)
                                           {
                                               SelectedOldSpecies =
                                                   new ObservableCollection<OldSpeciesView>(
                                                       SelectedOldSpecies.Concat(notInOldList));
                                           }
                                       }
                                   };

            Action<List<int>> removeAction = removedIds =>
                {
                    // Ignored in single mode and when there is nothing to remove. Matching rows
                    // are removed in place, so the dependent properties are raised by hand.
                    if (IsSingle || SelectedOldSpecies == null || removedIds == null || removedIds.Count == 0) return;
                    SelectedOldSpecies.Where(x => removedIds.Contains(x.Identifier)).ToList().ForEach(x => SelectedOldSpecies.Remove(x));
                    RaisePropertyChanged(() => HasShowSpecies);
                    RaisePropertyChanged(() => HasShowHyppighed);
                    RaisePropertyChanged(() => TotalSelectedOldSpeciesText);
                };

            // The dialog receives the negation of IsMulti, the code list and both callbacks.
            var speciesSearchViewModel = new SpeciesSearchViewModel(!IsMulti, CodeList, searchAction, removeAction,Container.Current.Resolve<ISpeciesRepository>());
            // The current species are handed to the dialog so it opens with the existing
            // selection.
            if (SelectedOldSpecies != null  &&SelectedOldSpecies.Count > 0)
            {
                var currentSpeciesModels = SelectedOldSpecies.Select(species => new CurrentSpeciesViewModel
                                                                                    {
                                                                                        Identifier = species.Identifier,
                                                                                        DisplayName = species.Name,
                                                                                        RegIdentifier = species.RegIdentifier
                                                                                    }).ToList();
                speciesSearchViewModel.Initialize(currentSpeciesModels);
            }

            // This is null when the command parameter is not a UIElement.
            speciesSearchViewModel.TriggerElement = obj as UIElement;

            var view = Container.Current.Resolve<IView<SpeciesSearchViewModel>>();
            view.SetContext(speciesSearchViewModel);
            view.ShowDialog();
        }

        public ICommand UpdateCommand
		{
            get
            {
                return new RelayCommand(DoUpdate, null);
            }
		}

		private void DoUpdate(object obj)
		{
			// Returns if no selection has ever been reported.
			if (_selectedItems == null)
				return;
			var ids = _selectedItems.Select(x => x.Identifier).ToList();
			// A null selection or one with Id 0 clears the field on the rows, giving an empty name
			// and a null code. For example, a selected area with Id 0 writes ArealName "" and
			// ArealCode null.
			var aareal = SelectedArealCode == null || SelectedArealCode.Id == 0 ? "" : SelectedArealCode.Name;
			var areaCode = SelectedArealCode == null || SelectedArealCode.Id == 0 ? (int?)null : SelectedArealCode.Id;
			var frequency = SelectedFrequencyCode == null || SelectedFrequencyCode.Id == 0 ? "" : SelectedFrequencyCode.Name;
			var freqyencyCode = SelectedFrequencyCode == null || SelectedFrequencyCode.Id == 0 ? (int?)null : SelectedFrequencyCode.Id;
			var regtypeCode = SelectedRegtype == null || SelectedRegtype.Id == 0 ? (int?)null : SelectedRegtype.Id;
			var regtype = SelectedRegtype == null || SelectedRegtype.Id == 0 ? "" : SelectedRegtype.Name;

			// Rows are matched by Identifier, and every selected row receives the same three
			// values.
			foreach (var oldSpeciesView in SelectedOldSpecies.Where(view => ids.Contains(view.Identifier)))
			{
				oldSpeciesView.ArealName = aareal;
				oldSpeciesView.ArealCode = areaCode;
				oldSpeciesView.FrequencyName = frequency;
				oldSpeciesView.FrequencyCode = freqyencyCode;
				oldSpeciesView.RegtypeCode = regtypeCode;
				oldSpeciesView.RegtypeName = regtype;
			}
		}

		public bool IsUpdateEnabled
		{
			// Requires an editable control and at least one selected row.
			get { return (IsEditable &&  (_selectedItems != null && _selectedItems.Count > 0)); }
		}

		public ICommand SelectedItemsChangedCommand
		{
            get { return _selectedItemChangedCommand; }
		}

        public ICommand RemoveCommand
		{
			get { return _removeCommand; }
		}

		private void DoRemove(OldSpeciesView removeSpecies)
		{
			if (removeSpecies == null)
				return;

			// Only a Yes answer from the dialog goes on to delete.
			var result = _dialogService.ShowQuestionDialog("Godkend sletning", String.Format("Er du sikker på du vil slette {0}?", removeSpecies.DisplayName), "Slet", "Fortryd");
			if (result != MessageBoxResult.Yes)
				return;

			// The removal is done in place, so the setter's notifications do not fire and are
			// raised below.
			SelectedOldSpecies.Remove(removeSpecies);
            RaisePropertyChanged(() => HasShowSpecies);
			RaisePropertyChanged(() => HasShowHyppighed);
            RaisePropertyChanged(() => TotalSelectedOldSpeciesText);
		}

		/// <summary>
		/// The copy carries configuration only: code-list ids, area and the move flag. It holds no
		/// species or selected codes, and ApplyCommonValues supplies the base-class values.
		/// </summary>
		public override RegControlViewModelBase CreateCopyWithoutValue()
		{
			var retVal = new RegOldSpeciesControlViewModel();
			retVal.CodeList = CodeList;
			retVal.SpeciesRegTypeIdentifier = SpeciesRegTypeIdentifier;
			retVal.ArealCodeListCode = ArealCodeListCode;
			retVal.FrequencyCodeListCode = FrequencyCodeListCode;
			retVal.Area = Area;
			retVal.CanMoveFromMainToSubArea = CanMoveFromMainToSubArea;

			ApplyCommonValues(retVal);

			return retVal;
		}

		public List<SpeciesRegStructure> SelectedValues()
		{
			// A null list yields an empty result, not null.
			if (SelectedOldSpecies == null)
				return new List<SpeciesRegStructure>();
			// Each species becomes one record with its own codes. RegDefinitionIdentifier is this
			// control's Identifier for every record.
			return SelectedOldSpecies.Select(x =>
				new SpeciesRegStructure
				{
					SpeciesIdentifier = x.Identifier,
					SpeciesRegTypeIdentifier = x.RegtypeCode,
					RegDefinitionIdentifier = Identifier,
					AreaCodeIdentifier = x.ArealCode,
					FrequencyCode = x.FrequencyCode,
					TemporaryIncompleted = x.TemporaryIncompleted,
					RegIdentifier = x.RegIdentifier,
					FrequencyOfMeasure = x.Hyppighed
				})
				.ToList();
		}

		public override void ResetValues()
		{
			SelectedArealCode = null;
			SelectedFrequencyCode = null;
			SelectedRegtype = null;
			// An empty collection, not null, is left behind, so HasShowSpecies reads false and
			// later in-place adds work.
			SelectedOldSpecies = new ObservableCollection<OldSpeciesView>();
		}

		public override void ApplyDefaultValues()
		{
			// Only a positive default code is used.
			if (DefaultSelectedCode <= 0)
                return;
			
			var species = _speciesRepo.GetBy(DefaultSelectedCode);
            if (species == null)
				return;

			// Replaces any existing list with this single species. An unknown code leaves the list
			// unchanged.
			SelectedOldSpecies = new ObservableCollection<OldSpeciesView>(new[]
				                                                                              {
					                                                                              new OldSpeciesView
						                                                                              {
							                                                                              Name =StringFormatter.ToDisplayName(species),
							                                                                              Identifier = species.Id,
							                                                                              IsFrequencyNumberVisible = IsFrequencyNumberVisible,
                                                                                                          IsFrequencyCodeVisible = IsFrequencyCodeVisible,
                                                                                                          RuleNoSpeciesNumber = RuleNoSpeciesNumber,
                                                                                                          RuleNoSpeciesKode = RuleNoSpeciesKode
					                                                                              }
				                                                                              });
		}

		public override void Release()
		{
            // Unsubscribing stops the event from reaching this instance. The code-list cache is
            // then cleared.
            if (_areaSubscriptionToken != null)
            {
                _eventAggregator.GetEvent<SubActivityWithSubAreaChangedEvent>().Unsubscribe(_areaSubscriptionToken);
            }
            _repository.ClearCache();
		}

		/// <summary>
		/// Copied by CreateCopyWithoutValue.
		/// </summary>
		public bool CanMoveFromMainToSubArea { get; set; }
        public bool CanMoveFromSubBackToMainArea { get; set; }

        bool _showNoButtonLabel;
		bool _showButton1;
		bool _showButton2;
		bool _showAllButton;
		bool _showButton12;

		public bool ShowNoButtonLabel
		{
            get { return _showNoButtonLabel; }
			set
			{
                // Each button flag setter skips the notification when the value does not change.
                // DisplayAreaSupportButtons writes all of these flags.
                if (value == _showNoButtonLabel)
					return;
                _showNoButtonLabel = value;
                RaisePropertyChanged(() => ShowNoButtonLabel);
			}
		}

		public bool ShowButton1
		{
			get { return _showButton1; }
			set
			{
				if (value == _showButton1)
					return;
				_showButton1 = value;
				RaisePropertyChanged(() => ShowButton1);
			}
		}

		public bool ShowButton2
		{
			get { return _showButton2; }
			set
			{
				if (value == _showButton2)
					return;
				_showButton2 = value;
				RaisePropertyChanged(() => ShowButton2);
			}
		}

		public bool ShowAllButton
		{
			get { return _showAllButton; }
			set
			{
				if (value == _showAllButton)
					return;
				_showAllButton = value;
				RaisePropertyChanged(() => ShowAllButton);
			}
		}

		public bool ShowButton12
		{
			get { return _showButton12; }
			set
			{
				if (value == _showButton12)
					return;
				_showButton12 = value;
				RaisePropertyChanged(() => ShowButton12);
			}
		}

        public ICommand MoveCommand
		{
			get { return _moveCommand; }
		}

		public override void AddSpeciesFromMainArea(List<SpeciesMovedEventData.SpeciesBeingMoved> speciesBeingMoveds)
		{
			// A null argument throws. An empty argument list is accepted.
			if (speciesBeingMoveds == null)
				throw new ArgumentNullException("speciesBeingMoveds");

			// With no current species the incoming list replaces the collection through the
			// setter, and the method returns.
			if (SelectedOldSpecies == null || SelectedOldSpecies.Count == 0)
			{
				SelectedOldSpecies = new ObservableCollection<OldSpeciesView>(
					speciesBeingMoveds.Select(x => new OldSpeciesView
					{
						Identifier = x.Identifier,
						Name = x.DisplayName,
						IsFrequencyNumberVisible = IsFrequencyNumberVisible,
                        IsFrequencyCodeVisible = IsFrequencyCodeVisible,
                        RuleNoSpeciesNumber = RuleNoSpeciesNumber,
                        RuleNoSpeciesKode = RuleNoSpeciesKode
					}));
				return;
			}

			foreach (var species in speciesBeingMoveds)
			{
				// Incoming species already present by Identifier are skipped. For example, a
				// current list {4} with incoming {4,7} gains only 7.
				if (!SelectedOldSpecies.Any(x => x.Identifier == species.Identifier))
				{
					SelectedOldSpecies.Add(new OldSpeciesView
					{
						Identifier = species.Identifier,
						Name = species.DisplayName,
						IsFrequencyNumberVisible = IsFrequencyNumberVisible,
                        IsFrequencyCodeVisible = IsFrequencyCodeVisible,
                        RuleNoSpeciesNumber = RuleNoSpeciesNumber,
                        RuleNoSpeciesKode = RuleNoSpeciesKode
					});
				}
			}
			// After in-place adds only the count text is raised; HasShowSpecies was already true
			// because the list was non-empty.
			RaisePropertyChanged(() => TotalSelectedOldSpeciesText);
		}

		public override void RemoveSpeciesFromMainArea()
		{
			// Nothing happens until a selection has been reported and a list exists.
			if (_selectedItems == null || SelectedOldSpecies == null)
				return;

			foreach (var viewModel in _selectedItems)
			{
				// Removes the rows currently selected in the view, matched by the row objects
				// themselves.
				SelectedOldSpecies.Remove(viewModel);
			}
			RaisePropertyChanged(() => HasShowSpecies);
			RaisePropertyChanged(() => HasShowHyppighed);
			RaisePropertyChanged(() => TotalSelectedOldSpeciesText);
		}

		public override bool Validate(out string errorMessage)
		{
			var retVal = true;

			// Hyppighed is checked only in multi mode with the frequency number visible. In any
			// other mode, or with a null list, validation passes.
			if(IsMulti && IsFrequencyNumberVisible && SelectedOldSpecies!=null)
			{
				if(SelectedOldSpecies.Any(species => !species.Hyppighed.HasValue))
				{
					retVal = false;
				} 			
			}

			// errorMessage is empty on success and always assigned, as an out parameter requires.
			errorMessage = retVal ? string.Empty : "Du skal indsætte Hyppighed for arter";

			return retVal;
		}

		/// <summary>
		/// Both strings are copied into each new OldSpeciesView when that row is created.
		/// </summary>
		public string RuleNoSpeciesKode { get; set; }
        public string RuleNoSpeciesNumber { get; set; }

        private string _hyppighedLabel;
        public string HyppighedLabel
        {
            get {
                // A null or empty stored label falls back to "Hyppighed".
                if (!string.IsNullOrEmpty(_hyppighedLabel)) {
                    return _hyppighedLabel;
                }

                return "Hyppighed";
            }
            set {
                // The setter raises the change on every assignment, even when the value is the
                // same.
                _hyppighedLabel = value;

                this.RaisePropertyChanged(() => HyppighedLabel);
            }
        }
    }
}
