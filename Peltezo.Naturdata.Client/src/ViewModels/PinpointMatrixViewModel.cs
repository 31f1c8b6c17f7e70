/*
 * Backs a dialog that edits the species pinpoints of one registration, tagged by a positive
 * identifier. The incoming pinpoints become row view models in an internal list. Every add, remove
 * or rebuild goes through UpdateSourceView, which renumbers the rows and publishes a fresh
 * observable collection for binding. Adding and editing species happen in a modal species search
 * dialog, whose callbacks feed the chosen species back into the rows. Nothing is handed on until
 * the update command turns the shown rows back into pinpoints, publishes them with the identifier
 * on the event aggregator and closes the dialog; cancel only closes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain.Metadata;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class PinpointMatrixViewModel : NotificationObject, IDisposable
    {
        private readonly ICommand _searchCommand;
        private readonly ICommand _cancelCommand;
        private readonly ICommand _updateCommand;
        private readonly ICommand _removeCommand;
        private readonly ICommand _editCommand;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Resolved from the container when the object is built; used only for the delete
        /// confirmation.
        /// </summary>
        private readonly IDialogService _dialogService = IoC.Container.Current.Resolve<IDialogService>();
        private readonly int _identifier;
        private string _title;
        private string _subActivityName;
        private string _name;
        private bool _isOpen;
        /// <summary>
        /// Pinpoint list last synchronised with the rows: refreshed from the shown rows before a
        /// search and on update, and extended by the search callback.
        /// </summary>
        private List<Reg16PointSpecies> _currentPinpoints = new List<Reg16PointSpecies>();
        private ObservableCollection<PinpointMatrixRowViewModel> _dataSourceView;
        /// <summary>
        /// Master list of rows; DataSourceView is a copy built from it, so any change must be made
        /// here and followed by UpdateSourceView.
        /// </summary>
        private List<PinpointMatrixRowViewModel> _internalSource = new List<PinpointMatrixRowViewModel>();



        /// <summary>
        /// A null pinpoint list leaves the internal list empty. The identifier must be positive
        /// because it tags the published update event.
        /// </summary>
        public PinpointMatrixViewModel(List<Reg16PointSpecies> pinpoints, int identifier, IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");
            if (identifier <= 0)
                throw new ArgumentException("Identifier cannot be zero or negative.", "identifier");
            _identifier = identifier;
            _eventAggregator = eventAggregator;

            _searchCommand = new DelegateCommand(DoSearchCommand);
            _cancelCommand = new DelegateCommand(() => IsOpen = false);
            _updateCommand = new DelegateCommand(DoUpdateCommand);
            _removeCommand = new DelegateCommand<PinpointMatrixRowViewModel>(DoRemoveCommand);
            _editCommand = new DelegateCommand<PinpointMatrixRowViewModel>(DoEditCommand);

            _currentPinpoints = pinpoints;
            if (pinpoints != null)
            {
                int index = 0;
                // TemporaryIncompleted is copied onto each row next to the FromPinpoint
                // conversion, and rows are numbered from 0 in input order.
                _internalSource =
                    pinpoints.Select(
                        x =>
                        {
                            var obj = PinpointMatrixRowViewModel.FromPinpoint(x);
                            obj.TemporaryIncompleted = x.TemporaryIncompleted;
                            obj.Index = index++;
                            return obj;
                        }).ToList();
            }
            UpdateSourceView();

            // The dialog opens as soon as the view model exists; setting IsOpen to false closes
            // it.
            IsOpen = true;
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title) return;
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string SubActivityName
        {
            get { return _subActivityName; }
            set
            {
                if (value == _subActivityName) return;
                _subActivityName = value;
                RaisePropertyChanged(() => SubActivityName);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name) return;
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Opens the search dialog in single-selection mode, preloaded with the row's species. A
        /// null result leaves the row as it is; otherwise the row takes the species of the first
        /// result.
        /// </summary>
        private void DoEditCommand(PinpointMatrixRowViewModel pinpoint)
        {
            if (pinpoint == null)
                return;

            Action<IEnumerable<CurrentSpeciesViewModel>> callback = result =>
                                                                        {
                                                                            if (result == null)
                                                                                return;
                                                                            pinpoint.UpdateSpecies(result.First().SpeciesStructure);
                                                                        };
            // The first argument is always true here, whatever IsSingle holds, and no remove
            // callback is given.
            var vm = new SpeciesSearchViewModel(true, CodeList, callback, null, IoC.Container.Current.Resolve<ISpeciesRepository>());
            vm.InitializeSingle(pinpoint.SpeciesStructure);
            var view = IoC.Container.Current.Resolve<IView<SpeciesSearchViewModel>>();
            view.SetContext(vm);
            view.ShowDialog();
        }

        /// <summary>
        /// Passed to the search dialog only by the search command, while CodeList goes to both
        /// search and edit.
        /// </summary>
        public bool IsSingle { get; set; }

        public int CodeList { get; set; }

        /// <summary>
        /// Update data source together with indexes - used to delete rows
        /// </summary>
        private void UpdateSourceView()
        {
            // Renumbers from 0 after any change: with rows 0, 1 and 2, removing row 1 leaves rows
            // 0 and 1, and the former row 2 is flagged as last.
            int index = 0;
            foreach (var row in _internalSource)
                row.Index = index++;
            if (index > 0)
                _internalSource.Last().IsLastRow = true;
            // A new collection instance every time, so the setter's reference check always passes
            // and bound views get the whole list again.
            DataSourceView = new ObservableCollection<PinpointMatrixRowViewModel>(_internalSource);
        }

        private void DoRemoveCommand(PinpointMatrixRowViewModel obj)
        {
            if (obj == null || _dataSourceView == null)
                return;

            // Any answer other than Yes leaves the rows untouched.
            var answer = _dialogService.ShowQuestionDialog("Godkend sletning", string.Format("Er du sikker på du vil slette {0}?", obj.DisplayName), "Slet", "Fortryd");
            if (answer != System.Windows.MessageBoxResult.Yes)
                return;
            _internalSource.Remove(obj);
            UpdateSourceView();
            // Total is derived from the row count, so its change has to be raised by hand.
            RaisePropertyChanged(() => Total);
        }

        public ICommand SearchCommand
        {
            get { return _searchCommand; }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public ICommand UpdateCommand
        {
            get { return _updateCommand; }
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand; }
        }

        public ICommand EditCommand
        {
            get { return _editCommand; }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (value == _isOpen) return;
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }

        private void DoUpdateCommand()
        {
            // Rows are converted in display order, and this list becomes both the stored pinpoints
            // and the event payload.
            _currentPinpoints = _dataSourceView.Select(x => x.ToPinpoint()).ToList();

            _eventAggregator.GetEvent<PinpointMatrixUpdateEvent>().Publish(new PinpointMatrixUpdateEventData()
                { Identifier = _identifier, Pinpoints = _currentPinpoints });

            IsOpen = false;
        }

        /// <summary>
        /// DataSourceView is assigned in the constructor, so it is never null when this is read.
        /// </summary>
        public string Total
        {
            get { return "Antal valgte arter: " + DataSourceView.Count; }
        }

        private void DoSearchCommand()
        {
            // Merges the species chosen in the search dialog into the existing pinpoints and
            // rebuilds every row from the merged list.
            Action<IEnumerable<CurrentSpeciesViewModel>> callback = result =>
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                var newReg16List = result.Select(x => new Reg16PointSpecies(x.SpeciesStructure) { RegIdentifier = x.RegIdentifier }).ToList();

                // With no pinpoints yet the results are taken as they are. Otherwise only species
                // whose Id is not present are appended: existing Ids 1 and 2 with results 2 and 3
                // append just species 3, and species 2 keeps its current pinpoint.
                if (_currentPinpoints.Count == 0)
                {
                    _currentPinpoints = newReg16List;
                }
                else
                {
                    var existings = _currentPinpoints.Select(x => x.SpeciesStructure.Id).ToList();
                    var newOnly = newReg16List.Where(x => x.SpeciesStructure != null && !existings.Contains(x.SpeciesStructure.Id)).ToList();
                    if (newOnly.Count > 0)
                    {
                        _currentPinpoints = _currentPinpoints.Concat(newOnly).ToList();
                    }
                }
                _internalSource = _currentPinpoints.Select(PinpointMatrixRowViewModel.FromPinpoint).ToList();
                sw.Stop();
                Logger.Current.Info("Build matrix data takes: " + sw.ElapsedMilliseconds + " ms");

                sw.Reset();
                sw.Start();
                UpdateSourceView();
                sw.Stop();
                Logger.Current.Info("Build UI takes: " + sw.ElapsedMilliseconds + " ms");

                RaisePropertyChanged(() => Total);
            };

            // Removes every row whose species Id the search dialog reports as removed, then
            // renumbers and refreshes the total.
            Action<List<int>> removeCallback = removedIds =>
                                         {
                                             _internalSource.Where(x => removedIds.Contains(x.SpeciesStructure.Id)).ToList().ForEach(x => _internalSource.Remove(x));
                                             UpdateSourceView();
                                             RaisePropertyChanged(() => Total);
                                         };

            var vm = new SpeciesSearchViewModel(IsSingle, CodeList, callback, removeCallback, IoC.Container.Current.Resolve<ISpeciesRepository>());
            // Snapshots the shown rows first, so edits made in the rows survive the rebuild in the
            // callback, and the dialog starts with these species selected.
            _currentPinpoints = DataSourceView.Select(x => x.ToPinpoint()).ToList();
            if (_currentPinpoints.Count > 0)
            {
                // Map the current pinpoints
                var result = _currentPinpoints.Select(x => new CurrentSpeciesViewModel()
                                                               {
                                                                   Identifier = x.SpeciesStructure.Id,
                                                                   DisplayName = x.SpeciesStructure.ToDisplayName(),
                                                                   RegIdentifier = x.RegIdentifier
                                                               }).ToList();
                vm.Initialize(result);
            }

            var view = IoC.Container.Current.Resolve<IView<SpeciesSearchViewModel>>();
            view.SetContext(vm);
            view.ShowDialog();
        }

        public ObservableCollection<PinpointMatrixRowViewModel> DataSourceView
        {
            get { return _dataSourceView; }
            set
            {
                if (value == _dataSourceView) return;
                _dataSourceView = value;
                RaisePropertyChanged(() => DataSourceView);
            }
        }

        public void Dispose()
        {
            
        }
    }
}
