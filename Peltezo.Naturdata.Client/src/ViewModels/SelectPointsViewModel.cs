/*
 * Builds the sixteen point buttons of a selection popup from the points already checked or partly
 * checked, and publishes the user's choice. Buttons is filled on first read. Each button's
 * IsSelected change re-raises CopyButtonEnabled, so the copy action follows the selection. Copy
 * sends the selected and unselected point numbers in one Reg16PointsChoosenEvent and then closes
 * the popup, while cancel only closes it; both close through AppWindowHelper by InstanceId.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class SelectPointsViewModel : NotificationObject
    {
        private readonly ICommand _cancelCommand;
        private readonly ICommand _copyCommand;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Copies of the constructor inputs, so each sequence is enumerated once and later changes
        /// to the caller's collections don't alter which buttons start checked.
        /// </summary>
        private readonly List<int> _checkedPoints;
        private readonly List<int> _partialCheckedPoints;
        /// <summary>
        /// Identifies this popup to AppWindowHelper so copy and cancel remove exactly this control
        /// and no other.
        /// </summary>
        private readonly Guid _instanceId = Guid.NewGuid();
        private ObservableCollection<PointViewModel> _buttons; // 16 knåppar

        public SelectPointsViewModel(IEventAggregator eventAggregator, IEnumerable<int> checkedPoints, IEnumerable<int> partialCheckedPoints)
        {
            if (checkedPoints == null) throw new ArgumentNullException("checkedPoints");
            if (partialCheckedPoints == null) throw new ArgumentNullException("partialCheckedPoints");
            if(eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");

            _checkedPoints = checkedPoints.ToList();
            _partialCheckedPoints = partialCheckedPoints.ToList();
            _eventAggregator = eventAggregator;

            _cancelCommand = new DelegateCommand(() => AppWindowHelper.RemovePopupControl(_instanceId));
            _copyCommand = new DelegateCommand(DoCopyCommand);
        }

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        private void DoCopyCommand()
        {
            // A null IsSelected (a partly checked point) falls into neither list, so a point left
            // partial is reported as neither selected nor unselected.
            var selectedPoints = Buttons.Where(x => x.IsSelected.HasValue && x.IsSelected.Value).Select(x => x.Point).ToList();
            var unselectedPoints = Buttons.Where(x => x.IsSelected.HasValue && x.IsSelected.Value == false).Select(x => x.Point).ToList();
            _eventAggregator.GetEvent<Reg16PointsChoosenEvent>().Publish(new Reg16PointsChoosenEventData() {SelectedPoints = selectedPoints, UnselectedPoints = unselectedPoints});
            AppWindowHelper.RemovePopupControl(_instanceId);
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public ICommand CopyCommand
        {
            get { return _copyCommand; }
        }

        public bool CopyButtonEnabled
        {
            // Reading Buttons here builds them if the view asks for this property before the
            // button list.
            get { return Buttons.Any(x => x.IsSelected.HasValue && x.IsSelected.Value); }
        }

        public ObservableCollection<PointViewModel> Buttons
        {
            get
            {
                if (_buttons == null)
                {
                    List<PointViewModel> points = new List<PointViewModel>();
                    var displayNumber = 1;
                    // displayNumber starts at 1 and steps with pointNumber, so point 7 gets the
                    // label "7".
                    foreach (var pointNumber in Enumerable.Range(1, 16))
                    {
                        var pointViewModel = new PointViewModel(displayNumber.ToString(), pointNumber)
                        {
                            IsSelected = _checkedPoints.Contains(pointNumber)
                        };

                        // Partial wins over checked: a point in both lists, say 5, starts as null
                        // (indeterminate) rather than true.
                        if (_partialCheckedPoints.Contains(pointNumber))
                        {
                            pointViewModel.IsSelected = null;
                        }

                        // CopyButtonEnabled is computed and has no setter to raise its own change,
                        // so each button announces it whenever that button's IsSelected changes.
                        pointViewModel.PropertyChanged += ((sender, e) => 
                        {
                            if (e.PropertyName != "IsSelected") return;
                            RaisePropertyChanged(() => CopyButtonEnabled);
                        });

                        points.Add(pointViewModel);
                        displayNumber++;
                    }
                    _buttons = new ObservableCollection<PointViewModel>(points);
                }
                return _buttons;
            }
        }
    }
}
