/*
 * Backs a registration control where the user picks species and marks which of 16 numbered points
 * each one covers. SelectedList holds every picked species, and SelectedSpecies holds the subset
 * currently highlighted in the grid; the point buttons act only on that subset. Each button shows
 * how many species in SelectedList have its point selected. The list is filled by a species search
 * dialog and can be replaced by a pinpoint matrix dialog, whose result comes back through an
 * aggregator event filtered by Identifier. SelectedValues turns the list into the structures that
 * get stored, and Release must be called to drop the event subscription.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;
    using Infrastructure;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using Peltezo.Naturdata.Domain;
    using Peltezo.Naturdata.Domain.Metadata;
    using Helpers;

    public class Reg16PointControlViewModel : RegControlViewModelBase
    {
        private readonly IDialogService _dialogService = IoC.Container.Current.Resolve<IDialogService>();
        private readonly ICommand _selectedItemsChangedCommand;
        private readonly ICommand _pinpointMatrixCommand;
        private readonly ICommand _changeTemporaryStatusCommand;
        private readonly ICommand _removeCommand;
        private readonly Microsoft.Practices.Prism.Events.SubscriptionToken _pinpointMatrixUpdateEventToken;

        private List<int> _allPoints;
        private ObservableCollection<Reg16PointButton> _buttons;
        private List<Reg16PointSpecies> _selectedSpecies = null;
        private ObservableCollection<Reg16PointSpecies> _selectedList;
        private ICommand _searchCommand;

        public Reg16PointControlViewModel()
        {
            // Expects the grid's selected items as an IList. It refills SelectedSpecies in place
            // without raising a change notification, so the point buttons then act on exactly the
            // rows highlighted in the grid.
            _selectedItemsChangedCommand = new RelayCommand(items =>
            {
                var datagridItems = (System.Collections.IList)items;
                SelectedSpecies.Clear();
                foreach (var item in datagridItems)
                {
                    SelectedSpecies.Add((Reg16PointSpecies)item);
                }
            }, null);

            _pinpointMatrixCommand = new DelegateCommand(() =>
            {
                // The matrix dialog gets a snapshot copy of SelectedList plus this control's
                // Identifier. Its edits come back through PinpointMatrixUpdateEvent rather than
                // through this call.
                PinpointMatrixViewModel viewModel = IoC.Container.Current.Resolve<PinpointMatrixViewModel>(new { pinpoints = SelectedList.ToList(), identifier = Identifier });
                viewModel.CodeList = CodeList;
                viewModel.IsSingle = IsSingle;
                viewModel.Name = Name;
                viewModel.SubActivityName = SubActivityName;
                viewModel.Title = ActivityName;

                var view = IoC.Container.Current.Resolve<IView<PinpointMatrixViewModel>>();
                _dialogService.ShowDialog(view, viewModel);
            });

            _changeTemporaryStatusCommand = new DelegateCommand<Reg16PointSpecies>(v =>
            {
                v.TemporaryIncompleted = !v.TemporaryIncompleted;
            });

            // Runs the handler on the publisher's thread and keeps only a weak reference to it.
            // The filter drops events meant for other controls, so only an event carrying this
            // control's Identifier replaces SelectedList, which also refreshes the button counts
            // in the setter.
            _pinpointMatrixUpdateEventToken = EventAggregator
                .GetEvent<Events.PinpointMatrixUpdateEvent>()
                .Subscribe(evt =>
                {
                    SelectedList = new ObservableCollection<Reg16PointSpecies>(evt.Pinpoints);
                },
            Microsoft.Practices.Prism.Events.ThreadOption.PublisherThread,
            keepSubscriberReferenceAlive: false,
            filter: evt =>
            {
                return evt.Identifier == Identifier;
            });

            _removeCommand = new DelegateCommand<Reg16PointSpecies>(DoRemove);
        }

        /// <summary>
        /// Built once on first use and holds the point numbers 1 to 16.
        /// </summary>
        protected List<int> AllPoints
        {
            get
            {
                return _allPoints ?? (_allPoints = Enumerable.Range(1, 16).ToList());
            }
        }

        public ObservableCollection<Reg16PointButton> Buttons
        {
            get
            {
                // Built lazily on first use: one toggle button per point, with a label equal to
                // its point number, followed by an "ALLE" button with point 0 that acts on all
                // points.
                if (_buttons == null)
                {
                    var buttons = new List<Reg16PointButton>();
                    int count = 1;
                    foreach (var i in AllPoints)
                    {
                        var pointButton = new Reg16PointButton(count.ToString(CultureInfo.CurrentCulture), i, (Reg16PointButton button, int point) =>
                        {
                            if (SelectedSpecies == null || SelectedSpecies.Count == 0)
                            {
                                return;
                            }

                            // This is a toggle across the whole selection. If every selected
                            // species already has the point, it is removed from all of them;
                            // otherwise it is added to all. Example: species A has point 3 and B
                            // does not, so clicking 3 adds it to both, and A is left unchanged.
                            if (SelectedSpecies.All(x => x.Points.Any(a => a.IsSelected && a.Point == point)))
                            {
                                SelectedSpecies.ForEach(s => s.RemovePoint(point));
                            }
                            else
                            {
                                SelectedSpecies.ForEach(s => s.AddPoint(point));
                            }

                            UpdateButtonTooltipFromCurrentSpeciesList();
                        });
                        buttons.Add(pointButton);
                        count++;
                    }

                    buttons.Add(new Reg16PointButton("ALLE", 0, (Reg16PointButton all, int _) =>
                    {
                        if (SelectedSpecies == null || SelectedSpecies.Count == 0)
                        {
                            return;
                        }

                        // All 16 points are cleared only when every selected species has all 16
                        // selected; any gap selects all 16 for every selected species.
                        if (SelectedSpecies.All(x => x.Points.Count(p => p.IsSelected) == 16))
                        {
                            SelectedSpecies.ForEach(x => x.Clear());
                        }
                        else
                        {
                            SelectedSpecies.ForEach(s => s.SelectAll());
                        }
                        
                        UpdateButtonTooltipFromCurrentSpeciesList();
                    }));

                    _buttons = new ObservableCollection<Reg16PointButton>(buttons);
                }

                return _buttons;
            }
        }


        public int? SpeciesRegTypeIdentifier { get; set; }

        public int CodeList { get; set; }

        public List<Reg16PointSpecies> SelectedSpecies
        {
            get
            {
                return _selectedSpecies ?? (_selectedSpecies = new List<Reg16PointSpecies>());
            }

            set
            {
                _selectedSpecies = value;
                RaisePropertyChanged("SelectedSpecies");
            }
        }

        public bool CopyButtonEnabled
        {
            get
            {
                // Depends on the grid selection, not on SelectedList.
                return SelectedSpecies.Count > 0;
            }
        }

        public List<Species16PointsRegStructure> SelectedValues
        {
            get
            {
                // Species with no selected point are skipped. SortOrder comes from result.Count,
                // so the stored order is consecutive from 0 over the included species only.
                // Example: with three species where the middle one has no points, the other two
                // get SortOrder 0 and 1.
                var result = new List<Species16PointsRegStructure>();
                foreach (var item in SelectedList)
                {
                    if (item.Points.Any(x => x.IsSelected))
                    {
                        var newItem = new Species16PointsRegStructure(
                            new SpeciesRegStructure
                            {
                                SpeciesIdentifier = item.SpeciesStructure.Id,
                                RegIdentifier = item.RegIdentifier,
                                RegDefinitionIdentifier = Identifier,
                                SpeciesRegTypeIdentifier = SpeciesRegTypeIdentifier
                            },
                            item.Points)
                        {
                            TemporaryIncompleted = item.TemporaryIncompleted,
                            SortOrder = result.Count
                        };
                        result.Add(newItem);
                    }
                }

                return result;
            }
        }

        public bool IsDataUnclean
        {
            get
            {
                // True when at least one listed species has no point selected, which is the same
                // kind of entry that SelectedValues leaves out.
                return SelectedList.Any(x => x.Points.All(p => !p.IsSelected));
            }
        }

        public ObservableCollection<Reg16PointSpecies> SelectedList
        {
            get
            {
                return _selectedList ?? (_selectedList = new ObservableCollection<Reg16PointSpecies>());
            }
            set
            {
                // Reassigning the same instance does nothing. A new list recomputes every button's
                // species count, but in-place Add or Remove on the collection does not go through
                // this setter, so callers that mutate it must refresh the counts themselves.
                if (_selectedList == value)
                {
                    return;
                }

                _selectedList = value;

                if (_selectedList != null)
                {
                    foreach (var button in Buttons)
                    {
                        button.TotalSpecies = _selectedList.Count(s => s.Points.Any(x => x.IsSelected && x.Point == button.Point));
                    }
                }

                RaisePropertyChanged("SelectedList");
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new DelegateCommand(DoSearchCommand));
            }
        }

        private void DoSearchCommand()
        {
            // The first callback merges in search results whose species id is not already listed,
            // replacing the collection so that the setter recounts the buttons. The second
            // callback removes the species whose ids the dialog reports as removed.
            var searchViewModel = new SpeciesSearchViewModel(
                IsSingle,
                CodeList,
                (result) =>
                {
                    if (SelectedList == null)
                    {
                        var list = result.Select(x => new Reg16PointSpecies(x.SpeciesStructure) { RegIdentifier = x.RegIdentifier }).ToList();
                        SelectedList = new ObservableCollection<Reg16PointSpecies>(list);
                    }
                    else
                    {
                        var oldids = SelectedList.Select(x => x.SpeciesStructure.Id).ToList();
                        List<Reg16PointSpecies> newitems = result.Where(x => !oldids.Contains(x.Identifier)).Select(x => new Reg16PointSpecies(x.SpeciesStructure) { RegIdentifier = x.RegIdentifier }).ToList();
                        if (newitems.Count > 0)
                        {
                            // Existing entries keep their points and stay first; the new species
                            // follow with no points selected.
                            SelectedList = new ObservableCollection<Reg16PointSpecies>(SelectedList.Concat(newitems));
                        }
                    }

                    RaisePropertyChanged(() => Total);
                },
                (removedIds) =>
                {
                    if (SelectedList == null || removedIds == null || removedIds.Count == 0)
                    {
                        return;
                    }

                    SelectedList
                        .Where(x => removedIds.Contains(x.SpeciesStructure.Id))
                        .ToList()
                        .ForEach(x => SelectedList.Remove(x));

                    UpdateButtonTooltipFromCurrentSpeciesList();

                    RaisePropertyChanged(() => Total);
                },
                IoC.Container.Current.Resolve<ISpeciesRepository>());

            // The current species are passed in so the search dialog opens showing what is already
            // picked.
            if (SelectedList != null && SelectedList.Count > 0)
            {
                var oldSelected = SelectedList.Select(x => new CurrentSpeciesViewModel
                {
                    Identifier = x.SpeciesStructure.Id,
                    DisplayName = x.SpeciesStructure.ToDisplayName(),
                    RegIdentifier = x.RegIdentifier
                }).ToList();

                searchViewModel.Initialize(oldSelected);
            }

            var view = IoC.Container.Current.Resolve<IView<SpeciesSearchViewModel>>();
            view.SetContext(searchViewModel);
            view.ShowDialog();
        }

        public ICommand SelectedItemsChangedCommand
        {
            get
            {
                return _selectedItemsChangedCommand;
            }
        }

        public ICommand PinpointMatrixCommand
        {
            get
            {
                return _pinpointMatrixCommand;
            }
        }

        public ICommand ChangeTemporaryStatusCommand
        {
            get
            {
                return _changeTemporaryStatusCommand;
            }
        }

        public string Total
        {
            get
            {
                // Counts only species whose IsVisible is set, so hidden entries are left out of
                // the total.
                return "Antal valgte arter: " + this.SelectedList.Count(x => x.IsVisible);
            }
        }

        /// <summary>
        /// Update species count for all buttons
        /// </summary>
        private void UpdateButtonTooltipFromCurrentSpeciesList()
        {
            if (SelectedSpecies == null)
            {
                return;
            }

            // Counts are taken from SelectedList, the whole list, not from the highlighted subset.
            foreach (var button in Buttons)
            {
                button.TotalSpecies = SelectedList.Count(s => s.Points.Any(x => x.IsSelected && x.Point == button.Point));
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                return _removeCommand;
            }
        }

        private void DoRemove(Reg16PointSpecies reg)
        {
            // The removal goes ahead only if the user answers Yes in the confirmation dialog.
            if (_dialogService.ShowQuestionDialog("Godkend sletning", string.Format("Er du sikker på du vil slette {0}?", reg.DisplayName), "Slet", "Fortryd") != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }

            // Removed in place, so the button counts and Total have to be refreshed explicitly
            // afterwards.
            SelectedList.Remove(reg);

            UpdateButtonTooltipFromCurrentSpeciesList();
            RaisePropertyChanged(() => Total);
        }

        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            // The copy carries over the configuration values and those applied by
            // ApplyCommonValues, but no picked species or point selections.
            var copy = new Reg16PointControlViewModel() { SpeciesRegTypeIdentifier = SpeciesRegTypeIdentifier, CodeList = CodeList };
            this.ApplyCommonValues(copy);
            return copy;
        }

        public override void ResetValues()
        {
            // Counts are zeroed before the lists are replaced; assigning the new empty
            // SelectedList then runs the setter, which recounts against an empty list.
            foreach (var button in Buttons)
            {
                button.TotalSpecies = 0;
            }

            SelectedSpecies = new List<Reg16PointSpecies>();
            SelectedList = new ObservableCollection<Reg16PointSpecies>();
        }

        public override void Release()
        {
            // Without this, the aggregator keeps the subscription registered for this instance.
            EventAggregator.GetEvent<Events.PinpointMatrixUpdateEvent>().Unsubscribe(_pinpointMatrixUpdateEventToken);
        }
    }
}
