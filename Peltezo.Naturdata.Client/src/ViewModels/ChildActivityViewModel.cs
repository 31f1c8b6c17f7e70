/*
 * Lists the child activities of ParentActivity and starts actions on them. The view reports its
 * multi-selection through SelectedActivitiesChangedCommand, which replaces _selectedActivities and
 * refreshes the enablement flags. SelectedActivity holds a single selection, which
 * ReselectChildActivityEvent can set by id. Each action command resolves a handler from the
 * Windsor container, passes ParentActivity and the selection as constructor arguments matched by
 * name, and calls Handle. IsDownloadedActivities, IsSetStatusEnabled and
 * IsUpdateCommittedActivitiesEnabled all derive from the current multi-selection.
 */
using System.Net.Mime;

namespace Peltezo.Naturdata.Client.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Castle.Windsor;

    using Peltezo.Naturdata.Client.ActionHandlers;
    using Peltezo.Naturdata.Client.Events;
    using Peltezo.Naturdata.Client.Helpers;
    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
    using Peltezo.Naturdata.Client.Infrastructure.IoC;
    using Peltezo.Naturdata.Client.Tasks;
    using Peltezo.Naturdata.Client.Views.UserControls;
    using Peltezo.Naturdata.Domain;
    using Peltezo.Naturdata.Domain.CommandBus;
    using Peltezo.Naturdata.Domain.Metadata;
    using Peltezo.Naturdata.Domain.Models;
    using Peltezo.Naturdata.Domain.ReadModelFacades;
    using Peltezo.Naturdata.Domain.Services;
    using Peltezo.Naturdata.NaturDbService13Proxy;

    using log4net;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.ViewModel;


    public class ChildActivityViewModel : NotificationObject
    {
        private ICommand _openActivityCommand;

        private ICommand _addActivityCommand;

        private readonly IProgramRepository _programRepository;

        private readonly ICommand _selectionChangedCommand;
        private readonly IEventAggregator _eventAggregator;
        private ObservableCollection<ChildActivityItemModel> _childActivities;
        private ChildActivityItemModel _selectedActivity;
        /// <summary>
        /// Null until the view first reports a selection. Each report replaces the list instead of
        /// editing it.
        /// </summary>
        private List<ChildActivityItemModel> _selectedActivities;

        public Action<ChildActivityItemModel> RefreshGridChild;

        /// <summary>
        /// Taken from the static Container.Current when the object is built, not passed in through
        /// the constructor.
        /// </summary>
        private readonly IWindsorContainer _container = Container.Current;

        /// <summary>
        /// Only programRepository and eventAggregator are checked and stored. The other parameters
        /// are accepted but not kept by this class.
        /// </summary>
        public ChildActivityViewModel(
            IActivityReadModelFacade readFacade,
            IChildActivityReadModelFacade childActivityReadFacade,
            IProgramRepository programRepository,
            IActivityDefinitionRepository adRepository,
            IActivityService activityService,
            IStatusRepository statusRepository,
            IActivityCommitmentService activityCommitmentService,
            ILog log,
            IEventAggregator eventAggregator,
            ICommandSender commandSender,
            IRequestSecurityToken requestSecurityToken)
        {
            if (programRepository == null)
            {
                throw new ArgumentNullException("programRepository");
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }

            _programRepository = programRepository;
            _eventAggregator = eventAggregator;

            SubscribeEvents();
            // items must be an IList whose elements are all ChildActivityItemModel. The foreach
            // casts each element, so any other element type throws InvalidCastException.
            _selectionChangedCommand = new DelegateCommand<object>(items =>
                {
                    _selectedActivities = new List<ChildActivityItemModel>();
                    foreach (ChildActivityItemModel item in (System.Collections.IList)items)
                    {
                        _selectedActivities.Add(item);
                    }

                    // These flags depend only on _selectedActivities, so they must be re-raised
                    // after every selection change.
                    RaisePropertyChanged(() => IsDownloadedActivities);
                    RaisePropertyChanged(() => IsSetStatusEnabled);
                    RaisePropertyChanged(() => IsUpdateCommittedActivitiesEnabled);
                });
            _childActivities = new ObservableCollection<ChildActivityItemModel>();
        }

        private void SubscribeEvents()
        {
            _eventAggregator
                .GetEvent<ReselectChildActivityEvent>()
                .Subscribe(evt =>
                {
                    // An id with no match sets SelectedActivity to null, which clears the single
                    // selection.
                    ChildActivityItemModel child = _childActivities.FirstOrDefault(t => t.Id == evt.ChildActivityId);
                    SelectedActivity = child;
                });
        }

        public string Title
        {
            // The Title notification is raised only when ChildActivities is replaced. Adding items
            // to the same collection instance does not raise it from this class.
            get { return string.Format("Underaktiviteter ({0})", _childActivities.Count); }
        }

        public ObservableCollection<ChildActivityItemModel> ChildActivities
        {
            get
            {
                return _childActivities;
            }
            set
            {
                // This is a reference comparison, so assigning the same collection instance again
                // raises nothing.
                if (value != _childActivities)
                {
                    _childActivities = value;
                    RaisePropertyChanged(() => ChildActivities);
                    RaisePropertyChanged(() => Title);
                    RaisePropertyChanged(() => IsEnableAdd);
                }
            }
        }

        public ChildActivityItemModel SelectedActivity
        {
            get
            {
                   return _selectedActivity;
            }
            set
            {
                if (value != _selectedActivity)
                {
                    _selectedActivity = value;
                    RaisePropertyChanged(() => SelectedActivity);
                    RaisePropertyChanged(() => IsSingleSelected);
                }
            }
        }

        public bool ActivityAdded
        {
            get; private set;
        }

        public ICommand SelectedActivitiesChangedCommand
        {
            get
            {
                return _selectionChangedCommand;
            }
        }

        public ICommand AddActivityCommand
        {
            // Created on first access and reused afterwards. Every other command here is built the
            // same way.
            get { return _addActivityCommand ?? (_addActivityCommand = new DelegateCommand(DoAddActivity)); }
        }

        public ActivityStructure ParentActivity
        {
            get; set;
        } 

        /// <summary>
        /// False when no parent is set. Otherwise the repository decides from the parent's
        /// ProgramId whether an active child exists.
        /// </summary>
        public bool IsEnableAdd
        {
            get
            {
                if (ParentActivity == null)
                {
                    return false; 
                }
                return _programRepository.DoesActiveChildExist(ParentActivity.ProgramId);
            }
        }

        public bool IsSingleSelected
        {
            get
            {
                return SelectedActivity != null;
            }
        }

        /// <summary>
        /// ParentActivity must be set. A parent whose Identifier is 0 has not yet been submitted,
        /// as the message says, and gets a message box instead of the type picker.
        /// </summary>
        private void DoAddActivity()
        {
            if (ParentActivity.Identifier == 0)
            {
                // RegisterOk and RestoreDefault surround the box, so RestoreDefault runs once the
                // box is dismissed.
                MessageBoxExtensions.RegisterOk("Luk");
                MessageBox.Show("Du kan ikke tilføje en underaktivitet til en station som endnu ikke er indleveret til Naturdatabasen, Indleverer stationen først og begynd derefter at oprette underaktiviteter.", "Tilføj aktiviteter", MessageBoxButton.OK);
                MessageBoxExtensions.RestoreDefault();
                return;
            }

            // The anonymous object's parentActivity property supplies the constructor argument of
            // that name. The resulting view is then added to the active content grid.
            var viewModel = _container.Resolve<SelectActivityTypeViewModel>(new { parentActivity = ParentActivity });
            AppWindowHelper.AddControlToCurrentActiveContentGrid(new SelectActivityTypeView { DataContext = viewModel });
        }

        public ICommand OpenActivityCommand
        {
            get { return _openActivityCommand ?? (_openActivityCommand = new DelegateCommand(DoOpenActivity)); }
        }

        private void DoOpenActivity()
        {
            if (SelectedActivity == null)
            {
                return;
            }

            // The handler gets the parent and the single selected child. The multi-selection is
            // not used here.
            _container.Resolve<OpenChildActivityHandler>(new { parentActivity = ParentActivity, childActivity = SelectedActivity }).Handle();
        }

        #region Export

        private ICommand _exportActivityCommand;
        public ICommand ExportActivityCommand
        {
            get { return _exportActivityCommand ?? (_exportActivityCommand = new DelegateCommand(DoExportActivity)); }
        }

        private void DoExportActivity()
        {
            // An empty selection, or one never reported, does nothing. Commit, Delete and Set
            // status guard the same way.
            if (_selectedActivities == null || _selectedActivities.Count == 0)
            {
                return;
            }

            _container.Resolve<ExportChildActivityHandler>(new { parentActivity = ParentActivity, childActivities = _selectedActivities })
                .Handle();
        }

        #endregion Export

        #region Commit
        private ICommand _commitActivityCommand;
        public ICommand CommitActivityCommand
        {
            get { return _commitActivityCommand ?? (_commitActivityCommand = new DelegateCommand(DoCommitActivity)); }
        }

        private void DoCommitActivity()
        {
            if (_selectedActivities == null || _selectedActivities.Count == 0)
            {
                return;
            }

            _container.Resolve<CommitChildActivityHandler>(new { parentActivity = ParentActivity, childActivities = _selectedActivities})
                .Handle();
        }
        #endregion Commit

        #region Delete
        private ICommand _deleteActivitiesCommand;
        public ICommand DeleteActivitiesCommand
        {
            get { return _deleteActivitiesCommand ?? (_deleteActivitiesCommand = new DelegateCommand(DoDeleteActivities)); }
        }

        private void DoDeleteActivities()
        {
            if (_selectedActivities == null || _selectedActivities.Count == 0)
            {
                return;
            }

            _container.Resolve<DeleteChildActivityHandler>(new { childActivities = _selectedActivities, parentActivity = ParentActivity })
                .Handle();
        }
        #endregion Delete

        #region Set status
        private ICommand _setStatusCommand;

        public ICommand SetStatusCommand
        {
            get { return _setStatusCommand ?? (_setStatusCommand = new DelegateCommand(DoSetStatus)); }
        }

        private void DoSetStatus()
        {
            if (_selectedActivities == null || _selectedActivities.Count == 0)
            {
                return;
            }

            _container.Resolve<SetStatusChildActivityHandler>(new { parentActivity = ParentActivity, childActivities = _selectedActivities })
                .Handle();
        }
        #endregion Set status

        private ICommand _updateCommittedActivitiesCommand;

        public ICommand UpdateCommittedActivitiesCommand
        {
            get { return _updateCommittedActivitiesCommand ?? (_updateCommittedActivitiesCommand = new DelegateCommand(DoUpdateCommittedActivities)); }
        }

        private void DoUpdateCommittedActivities()
        {
            // Passes _selectedActivities as it stands; this method does no emptiness check.
            _container.Resolve<UpdateChildActivityHandler>(new { parentActivity = ParentActivity, childActivities = _selectedActivities })
                .Handle();
        }

        public bool IsDownloadedActivities
        {
            get 
            { 
                // True only for a non-empty selection in which no item has ActivityId above zero
                // while lacking a LocalChildActivityId. For example, items {ActivityId 12, Local
                // 5} and {ActivityId 0, Local null} give true. Changing the second to ActivityId 7
                // gives false.
                return (_selectedActivities != null && _selectedActivities.Count > 0 && GetNotDownloadedActivities().Count == 0); 
            }
        }
        public bool IsSetStatusEnabled
        {
            get
            {
                // Set status is allowed under exactly the same condition.
                return IsDownloadedActivities;
            }
        }
        public bool IsUpdateCommittedActivitiesEnabled
        {
            get
            {
                if (IsDownloadedActivities)
                {
                    // On top of that, every selected item must have ActivityId above zero. The
                    // first example under IsDownloadedActivities gives false here because one item
                    // has ActivityId 0.
                    return _selectedActivities.All(x => x.ActivityId > 0);
                }

                return false;
            }
        }

        /// <summary>
        /// Returns items with ActivityId above zero but no LocalChildActivityId; an item with
        /// ActivityId 0 is never counted. _selectedActivities must be non-null, which
        /// IsDownloadedActivities checks before calling this.
        /// </summary>
        private List<ChildActivityItemModel> GetNotDownloadedActivities()
        {
            return _selectedActivities.Where(t => !t.LocalChildActivityId.HasValue && t.ActivityId > 0).ToList();
        }
        
    }
}
