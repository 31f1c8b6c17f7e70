/*
 * Holds one sub-activity being edited: its identity, location, note text and the registration
 * controls that collect its values. On first read, RegControlViewModels regroups the controls so
 * that all controls sharing a nonzero GroupIndicator sit in one SameGroupRegControlViewModel at
 * the position of the group's first member. CreateCopyWithoutValue builds an empty sibling from an
 * already grouped list and marks it sorted so it is not regrouped. LocationView is created lazily
 * and refreshed from SubActivityDefinition and IsEditable on every read. ResetValues and Dispose
 * pass through to each top-level control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using Peltezo.Naturdata.Client.Events;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class SubActivityViewModel : EditableObject, IDisposable
    {
        private readonly IDialogService _dialogService;

        public SubActivityViewModel(IDialogService dialogService)
        {
            // A dialog service is required because NoteText reports overlong input through it.
            if (dialogService == null) throw new ArgumentNullException("dialogService");

            this._dialogService = dialogService;

            // Setting the field rather than IsVisbile skips the setter, which would loop over
            // RegControlViewModels before any are assigned.
            _isVisible = true;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public ProgramStructure Program { get; set; }
        public int Order { get; set; }
        public int Identifier { get; set; }
        public Guid UniqueId { get; set; }

        private bool _isVisible;
        public bool IsVisbile
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;

                // Hiding does not touch the child controls; only showing forces each of them
                // visible again.
                if (_isVisible)
                {
                    // we need to make sure all child regvm show, otherwise the sorting will be messed up. 
                    foreach (var regVm in RegControlViewModels)
                    {
                        regVm.IsVisible = true;
                    }
                }

                RaisePropertyChanged(() => IsVisbile);
            }
        }

        private SubActivityStatus _status;
        public SubActivityStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }
        
        public bool GeographicallyLocatedIndicator { get; set; }

        private bool _isLocationRequired;
        public bool IsLocationRequired
        {
            get { return _isLocationRequired; }
            set
            {
                _isLocationRequired = value;
                RaisePropertyChanged(() => IsLocationRequired);
            }
        }

        private bool _isIgnoreLocationRequired;
        public bool IsIgnoreLocationRequired
        {
            get { return _isIgnoreLocationRequired; }
            set
            {
                _isIgnoreLocationRequired = value;
                RaisePropertyChanged(() => IsIgnoreLocationRequired);
            }
        }

        private LocationViewModel _locationView;
        public LocationViewModel LocationView
        {
            get
            {
                if (_locationView == null)
                {
                    // Created on first read from the container with an empty LocationStructure.
                    _locationView = IoC.Container.Current.Resolve<LocationViewModel>(new TypedArgument<LocationStructure>(new LocationStructure()));
                }

                // These flags are copied on every read, so later changes to SubActivityDefinition
                // or IsEditable reach the location view the next time it is read.
                _locationView.IsShapeSupported = this.SubActivityDefinition.IsShape;
                _locationView.IsLineSupported = this.SubActivityDefinition.IsLine;
                _locationView.IsPointSupported = this.SubActivityDefinition.IsPoint;

                _locationView.IsEditable = this.IsEditable;

                return _locationView;
            }
            set
            {
                // Assigning the same instance again is ignored, so no notification is raised.
                if (value == _locationView)
                    return;

                _locationView = value;

                if (_locationView != null)
                {
                    // A newly assigned location view is linked to the current activity view so
                    // that both stay on the same activity.
                    _locationView.ActivityView = _activityView;
                }

                RaisePropertyChanged(() => LocationView);
            }
        }

        private ActivityViewModel _activityView;
        public ActivityViewModel ActivityView
        {
            get { return _activityView; }
            set
            {
                _activityView = value;

                // Reading LocationView here may create the location view first, so the activity
                // view always reaches it.
                LocationView.ActivityView = value;
            }
        }

        public bool MultiIndicator { get; set; }

        private int _subActivityDefinitionIdentifier;
        public int SubActivityDefinitionIdentifier
        {
            get { return _subActivityDefinitionIdentifier; }
            set
            {
                _subActivityDefinitionIdentifier = value;
                RaisePropertyChanged("SubActivityDefinitionIdentifier");
            }
        }

        public SubActivityDefinitionStructure SubActivityDefinition { get; set; }

        private string _noteText;
        public string NoteText
        {
            get { return _noteText; }
            set
            {
                if (value == _noteText)
                    return;

                // Text longer than 255 characters shows an error and keeps only the first 255
                // characters; a 300-character paste is stored as 255.
                if (!string.IsNullOrWhiteSpace(value) && value.Length > 255)
                {
                    this._dialogService.ShowErrorDialog("Du kan ikke indsætte mere end 255 tegn i dette felt");
                    _noteText = value.Substring(0, 255);
                }
                else
                    _noteText = value;

                RaisePropertyChanged("NoteText");
            }
        }

        private bool _focusOnFirstControl;
        public bool FocusOnFirstControl
        {
            get { return _focusOnFirstControl; }
            set
            {
                if (value == _focusOnFirstControl)
                    return;

                _focusOnFirstControl = value;
                RaisePropertyChanged(() => FocusOnFirstControl);
            }
        }

        public bool IsExpandNote
        {
            // The note is shown expanded only when it holds non-blank text.
            get { return !string.IsNullOrWhiteSpace(NoteText); }
        }

        private bool _isSorted;
        private ObservableCollection<RegControlViewModelBase> _regControlViewModels;

        public ObservableCollection<RegControlViewModelBase> RegControlViewModels
        {
            get
            {
                // Grouping runs once. Assigning a new list later does not reset _isSorted, so that
                // list is returned as given.
                if (!_isSorted && _regControlViewModels != null)
                {
                    // sort by group indicator
                    var resultViewModels = new List<RegControlViewModelBase>();
                    // GroupBy keeps source order, so each group's children stay in their original
                    // relative order.
                    var dict = _regControlViewModels.GroupBy(x => x.GroupIndicator).ToDictionary(x => x.Key);

                    var visitedKeys = new List<int>();

                    foreach (var viewModel in _regControlViewModels)
                    {
                        if (visitedKeys.Contains(viewModel.GroupIndicator))
                            continue;

                        // Indicator 0 means ungrouped. Because 0 is never added to visitedKeys,
                        // every such control is kept as its own entry.
                        if (viewModel.GroupIndicator == 0)
                        {
                            resultViewModels.Add(viewModel);
                        }
                        else
                        {
                            // For indicators [0, 2, 0, 2, 3] on controls a to e the result is [a,
                            // group{b, d}, c, group{e}]: each group appears where its first member
                            // was.
                            resultViewModels.Add(new SameGroupRegControlViewModel { Children = new ObservableCollection<RegControlViewModelBase>(dict[viewModel.GroupIndicator]) });
                            visitedKeys.Add(viewModel.GroupIndicator);
                        }

                    }

                    _regControlViewModels = new ObservableCollection<RegControlViewModelBase>(resultViewModels);
                    _isSorted = true;
                }

                return _regControlViewModels;
            }
            set { _regControlViewModels = value; }
        }

        public SubActivityViewModel CreateCopyWithoutValue()
        {
            var result = new SubActivityViewModel(this._dialogService)
            {
                _isSorted = true,
                Name = Name,
                MultiIndicator = MultiIndicator,
                SubActivityDefinitionIdentifier = SubActivityDefinitionIdentifier,
                SubActivityDefinition = SubActivityDefinition,
                NoteText = string.Empty,
                GeographicallyLocatedIndicator = GeographicallyLocatedIndicator,
                IsLocationRequired = IsLocationRequired,
                Program = Program,
                RegControlViewModels =
                    new ObservableCollection<RegControlViewModelBase>(
                        RegControlViewModels.Select(x => x.CreateCopyWithoutValue())),
                IsEditable = IsEditable,
                UniqueId = Guid.NewGuid()
            };

            foreach (var vm in result.RegControlViewModels)
            {
                vm.SubActivityUniqueId = result.UniqueId;
                vm.SubActivityMultiIndicator = result.MultiIndicator;
            }
            return result;
        }

        /// <summary>
        /// Clears every control's value and then empties the note; NoteText raises its notification
        /// only if the note was not already empty.
        /// </summary>
        public void ResetValues()
        {
            foreach (var regVm in RegControlViewModels)
            {
                regVm.ResetValues();
            }
            NoteText = string.Empty;
        }

        #region IDispose Members

        /// <summary>
        /// Disposes only the entries of the grouped top-level list.
        /// </summary>
        public void Dispose()
        {
            foreach (var regVm in RegControlViewModels)
            {
                regVm.Dispose();
            }
        }

        #endregion
    }
}
