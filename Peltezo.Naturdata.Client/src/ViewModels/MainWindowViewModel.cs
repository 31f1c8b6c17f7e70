/*
 * The view model behind the main window. It builds a program and activity-type hierarchy from
 * program metadata, lists the activities for the chosen view, and turns toolbar commands into
 * dialogs, command-bus messages and background tasks. Most list refreshes go through the
 * SelectedView setter, which reruns the search each time it is assigned. Callers first set
 * _selectedActivityIds so that the rebuilt list can reselect those rows through
 * UpdateSelectedActivities. The constructor subscribes to the reload, reselect and offline-map
 * events, and Dispose releases those three. InitializeData must be called after construction, once
 * a user is logged in, to restore saved choices and load the first list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Comparers;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.ViewModels.OfflineMap;
using Peltezo.Naturdata.Client.Views;
using Peltezo.Naturdata.Client.Views.OfflineMap;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Exceptions;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using ExportActivityTask = Peltezo.Naturdata.Client.Tasks.ExportActivityTask;
using log4net;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class MainWindowViewModel : NotificationObject, IDisposable
    {
        /// <summary>
        /// Taken from the static container when the instance is created, and used to resolve dialog
        /// view models and views on demand.
        /// </summary>
        private readonly IWindsorContainer _container = Infrastructure.IoC.Container.Current;

        private readonly ILog _log;

        private readonly ICommandSender _commandSender;
        private readonly IActivityReadModelFacade _readFacade;

        private readonly IEventAggregator _eventAggregator;

        private readonly IActivityService _activityService;

        private readonly IActivityCommitmentService _activityCommitmentService;

        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly IProgramRepository _programRepo;
        private readonly IActivityDefinitionRepository _activityDefinitionRepo;
        private readonly IStatusRepository _statusRepo;
        private readonly IAuthorityRepository _authorityRepo;
        private readonly IInventorRepository _inventorRepo;
        private readonly IMainAreaRepository _mainAreaRepo;
        private readonly IActivityCommitHistoryReadRepository _historyReadRepo;

        /// <summary>
        /// Each token is kept so that Dispose can unsubscribe that event. The
        /// FetchMessagesDoneEvent subscription gets no token and is not released in Dispose.
        /// </summary>
        private SubscriptionToken _reloadActivityListSub;
        private SubscriptionToken _reselectActivitySub;
        private SubscriptionToken _offlineMapStatusUpdatedSub;

        /// <summary>
        /// The one child-activity build that is currently current. DoSelectActivity replaces it on
        /// every selection change, and the completion handler of that latest run clears it.
        /// </summary>
        private BackgroundWorker _buildChildActivitiesWorker;

        /// <summary>
        /// Holds program structure for the whole data set available (even other authorities)
        /// </summary>
        private List<ProgramStructure> _allprograms = new List<ProgramStructure>();

        /// <summary>
        /// The menu is created lazily by the Menu property. The unread-count handlers look up its
        /// entries by Id.
        /// </summary>
        private List<NavMenuItem> _menuItems;
        private ObservableCollection<ProgramStructure> _parentPrograms;
        private ObservableCollection<ProgramStructure> _activityTypes;
        private ProgramStructure _selectedProgram;
        private ProgramStructure _selectedActivityType;
        private ActivityState _selectedView;
        private bool _enableAdd;
        /// <summary>
        /// Backing list for the grid. It is replaced as a whole on every reload and is never edited
        /// in place.
        /// </summary>
        private ObservableCollection<ActivityItemModel> _filteredActivities;
        private string _versionInformation;
        private ActivityItemModel _selectedActivity;
        /// <summary>
        /// The full multi-selection as the view last reported it. It is null until the first
        /// selection event, and the Is*Enabled properties treat null as nothing selected.
        /// </summary>
        private List<ActivityItemModel> _selectedActivities;
        private ICommand _addActivityCommand;
        private ICommand _searchActivityCommand;
        private ICommand _openActivityCommand;
        private bool _enableCommitActivity;
        private ICommand _commitActivityCommand;
        private bool _showChildActivitySection;
        private ICommand _deleteActivitiesCommand;
        private ICommand _setStatusCommand;
        private ICommand _exportActivityCommand;
        private ICommand _importActivityCommand;
        private ICommand _getMetadataCommand;
        private ICommand _updateCommittedActivitiesCommand;
        private string _user;
        public Action<ActivityStructure> RefreshGridMain;
        private ICommand _openInventorListCommand;

        /// <summary>
        /// Use this to control which activities get selected in the list,
        /// by setting it's value in view changes.
        /// </summary>
        private List<Guid> _selectedActivityIds = new List<Guid>();

        /// <summary>
        /// Only stores the dependencies and wires up events and commands through Init. Loading data
        /// waits until InitializeData is called.
        /// </summary>
        public MainWindowViewModel(ILog log
            , IEventAggregator eventAggregator
            , ICommandSender commandSender
            , IRequestSecurityToken requestSecurityToken
            , IActivityReadModelFacade readFacade
            , IActivityService activityService
            , IActivityCommitmentService activityCommitmentService
            , IProgramRepository programRepo
            , IActivityDefinitionRepository activityDefinitionRepo
            , IStatusRepository statusRepo
            , IAuthorityRepository authorityRepo
            , IMainAreaRepository mainAreaRepo
            , IInventorRepository inventorRepo
            , IActivityCommitHistoryReadRepository historyReadRepo
            , MessageListViewModel messageListViewModel)
        {
            _log = log;
            _eventAggregator = eventAggregator;
            _commandSender = commandSender;
            _requestSecurityToken = requestSecurityToken;
            _activityCommitmentService = activityCommitmentService;
            _activityService = activityService;
            _programRepo = programRepo;
            _activityDefinitionRepo = activityDefinitionRepo;
            _statusRepo = statusRepo;
            _readFacade = readFacade;
            _authorityRepo = authorityRepo;
            _mainAreaRepo = mainAreaRepo;
            _historyReadRepo = historyReadRepo;
            _inventorRepo = inventorRepo;
            MessageList = messageListViewModel;

            // MessageList must already be assigned here, because Init installs a handler that
            // reads Menu, and building Menu formats MessageList.UnreadCount.
            Init();
        }

        private void Init()
        {
            SubscribeEvents();

            // Keeps the label of menu entry Id 6 in step with whatever unread count the message
            // list reports.
            MessageList.OnUnreadCountChanged = (i) =>
            {
                Menu.First(x => x.Id == 6).Name = string.Format("Beskeder ({0} ulæste)", i);
            };

            this.ChangeUserCommand = new DelegateCommand(DoChangeUserCommand);
            this.SelectedActivitiesChangedCommand = new DelegateCommand<object>(DoSelectActivity);
            this.OpenActivityReportSiteCommand = new DelegateCommand<object>(DoOpenActivityReportSite);
            this.ShowLastCommitErrorCommand = new DelegateCommand(DoShowLastCommitErrorCommand);
            // A single child-activity view model that lives as long as this instance. Each
            // selection change refills its ParentActivity and ChildActivities instead of creating
            // a new one.
            this.ChildActivityView = Infrastructure.IoC.Container.Current.Resolve<ChildActivityViewModel>();
            // Opens a modal download dialog. ShowDialog blocks this command until the user closes
            // it.
            this.DownloadOfflineMapCommand = new DelegateCommand(() =>
            {
                var vm = _container.Resolve<DownloadOfflineMapViewModel>();
                var view = new DownloadOfflineMapView{ DataContext = vm, WindowStartupLocation = WindowStartupLocation.CenterScreen };
                view.ShowDialog();
            });
            // Same modal pattern as the offline-map dialog, with a view model resolved fresh from
            // the container each time.
            this.BugReportCommand = new DelegateCommand(() =>
            {
                var vm = _container.Resolve<BugReportViewModel>();
                var view = new BugReportView { DataContext = vm, WindowStartupLocation = WindowStartupLocation.CenterScreen };
                view.ShowDialog();
            });
        }
        private void SubscribeEvents()
        {
            // The event payload is the unread count itself. It updates both the menu label and the
            // message list's own counter.
            _eventAggregator.GetEvent<FetchMessagesDoneEvent>().Subscribe(evt =>
                {
                    Menu.First(x => x.Id == 6).Name = string.Format("Beskeder ({0} ulæste)", evt);
                    MessageList.SetUnreadCount(evt);
                });
            _reloadActivityListSub = _eventAggregator.GetEvent<ReloadActivityListEvent>().Subscribe(evt =>
            {
                // Assigning SelectedView its current value reloads the list, because the setter
                // has no equality check.
                SelectedView = _selectedView;
            });
            _reselectActivitySub = _eventAggregator.GetEvent<ReselectParentActivityEvent>().Subscribe(evt =>
            {
                // When ActivityIds are given, they are mapped through the read facade to local
                // Ids. Those Ids become the rows the reloaded list reselects. When none are given,
                // _selectedActivityIds is left unchanged.
                if (evt.ActivityIds != null && evt.ActivityIds.Count > 0)
                {
                    _selectedActivityIds =
                        _readFacade.GetByIds(evt.ActivityIds).Select(x => x.Id).ToList();
                }

                SelectedView = _selectedView;
                // The reload above runs asynchronously, so nothing here waits for it to finish.
                // The selection in RunWorkerCompleted depends only on the fixed delay having been
                // long enough.
                var backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (sender, args) =>
                {
                    // giver lidt tid for at ui reagere
                    Thread.Sleep(1000);
                };
                // This worker was started on the UI thread, so RunWorkerCompleted is marshalled
                // back to it and can set SelectedActivity directly.
                backgroundWorker.RunWorkerCompleted += (sender, args) =>
                {
                    // select the parent in the list
                    if (evt.ActivityIds == null || evt.ActivityIds.Count == 0)
                    {
                        // Searches the list that is present at this moment. If the reload has not
                        // finished, or the parent is not in the current view, the result is null
                        // and SelectedActivity is cleared.
                        var parent = _filteredActivities.FirstOrDefault(t => t.Id == evt.ParentActivityId);
                        SelectedActivity = parent;
                    }

                    // select the child
                    if (evt.ChildActivityId != Guid.Empty)
                    {
                        // Guid.Empty means no child is to be reselected. Otherwise the child's Id
                        // is forwarded to subscribers of ReselectChildActivityEvent.
                        _eventAggregator.GetEvent<ReselectChildActivityEvent>().Publish(new ReselectChildActivityEventData { ChildActivityId = evt.ChildActivityId });
                    }
                };
                backgroundWorker.RunWorkerAsync();
            }, ThreadOption.UIThread); // need to on the UI thread for selection to work right

            // Delivered on the UI thread so that UpdateOfflineMapStatus can raise PropertyChanged
            // for a bound property.
            _offlineMapStatusUpdatedSub = _eventAggregator.GetEvent<OfflineMapStatusUpdatedEvent>().Subscribe(UpdateOfflineMapStatus, ThreadOption.UIThread);
        }

        /// <summary>
        /// Status-bar text. It is empty for every status type other than Preparing, Fetching and
        /// Error.
        /// </summary>
        public string OfflineMapStatus { get; private set; }
        private void UpdateOfflineMapStatus(OfflineMapStatusPayload status)
        {
            switch (status.Type)
            {
                case OfflineMapStatusType.Preparing:
                    OfflineMapStatus = "Beregner indeks for download af offline kort";
                    break;
                case OfflineMapStatusType.Fetching:
                    // Example: TotalAreas 3, TotalFetched 40 and TotalTiles 100 give "3 områder
                    // skal processeres - 40 / 100 filer mangler".
                    OfflineMapStatus = $"{status.TotalAreas} områder skal processeres - {status.TotalFetched} / {status.TotalTiles} filer mangler";
                    break;
                case OfflineMapStatusType.Error:
                    OfflineMapStatus = "Download af offline kort fejl - " + status.ErrorMessage;
                    break;
                default:
                    OfflineMapStatus = string.Empty;
                    break;
            }
            // The property has a private setter with no notification, so the change has to be
            // raised explicitly here.
            RaisePropertyChanged(() => OfflineMapStatus);
        }

        private void DoSelectActivity(object items)
        {
            // items is the grid's selected-items IList. The cast throws if any item is not an
            // ActivityItemModel. The local copy lets the worker closure keep this call's selection
            // even after the field is replaced by a later selection.
            _selectedActivities = ((IList)items).Cast<ActivityItemModel>().ToList();
            var selectedActivities = _selectedActivities;

            // Each run fills its own list on the worker thread. Only the completion handler of the
            // same run reads it.
            var childActivities = new List<ChildActivityItemModel>();
            // DoWork never checks CancellationPending, so an older run still finishes. Its output
            // is then dropped by the ReferenceEquals check in its completion handler.
            if (_buildChildActivitiesWorker != null && _buildChildActivitiesWorker.IsBusy)
            {
                if (!_buildChildActivitiesWorker.CancellationPending)
                {
                    _buildChildActivitiesWorker.CancelAsync();
                }
            }

            _buildChildActivitiesWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _buildChildActivitiesWorker.DoWork += (sender, e) =>
            {
                // Fetches the children of all selected parents in one query, instead of one query
                // per parent.
                var children = _activityService.GetChildActivities(selectedActivities.Select(p => p.Id).ToList()).ToList();
                foreach (var childAct in children)
                {
                    // The parent is matched on the server ActivityId, not on the local Id. First
                    // throws if a child's ParentActivityId matches none of the selected rows.
                    var parent = selectedActivities.First(p => p.ActivityId == childAct.ParentActivityId);

                    // check if the program is an active childprogram, add it only if it is
                    if (_programRepo.DoesActiveChildExist(parent.ProgramId))
                    {
                        // LocalStatus starts as Committed and is only changed below when a local
                        // copy of the child exists.
                        var childActivity = new ChildActivityItemModel
                                                {
                                                    Id = childAct.Id,
                                                    ParentActivityId = childAct.ParentActivityId,
                                                    ProgramId = childAct.ProgramId,
                                                    ParentProgramName = parent.ProgramName,
                                                    ActivityId = childAct.ActivityId,
                                                    StartDate = childAct.StartDate,
                                                    StatusId = childAct.StatusId,
                                                    LocalChildActivityId = childAct.LocalChildActivityId,
                                                    LocalStatus = LocalActivityStatus.Committed,
                                                    LocationName = childAct.LocationName
                                                };
                        // Example: a child whose local copy is in the current list takes that
                        // row's LocalStatus and LastCommitError. A child whose local copy is not
                        // in the list stays Committed with no error flag.
                        if (childActivity.LocalChildActivityId.HasValue)
                        {
                            // If the child is committed, we need the corresponding entry in the global activity list, to set the child.LocalStatus
                            var activityInList = FilteredActivities.FirstOrDefault(t => t.Id == childActivity.LocalChildActivityId.Value);
                            childActivity.LocalStatus = activityInList == null ? LocalActivityStatus.Committed : activityInList.LocalStatus;
                            childActivity.LastCommitError = activityInList != null && activityInList.LastCommitError;
                        }

                        // A StatusId of 0 gets an empty name without any repository lookup. Any
                        // other id is looked up by GetBy.
                        childActivity.StatusName = childAct.StatusId == 0 ? String.Empty : _statusRepo.GetBy(childAct.StatusId).Name;
                        childActivity.ProgramName = _programRepo.GetBy(childAct.ProgramId).Name;
                        childActivities.Add(childActivity);
                    }
                }
            };
            _buildChildActivitiesWorker.RunWorkerCompleted += (sender, e) =>
            {
                // A run that is no longer the current one disposes itself and leaves the child
                // panel alone, so only the latest selection is ever shown.
                if (!ReferenceEquals(sender, _buildChildActivitiesWorker))
                {
                    ((BackgroundWorker)sender).Dispose();
                    return;
                }

                // Uses SelectedActivity as it is when the run completes, not the selection
                // captured at the start.
                ChildActivityView.ParentActivity = SelectedActivity != null ? _activityService.GetActivityStructureById(SelectedActivity.Id) : null;
                ChildActivityView.ChildActivities = new ObservableCollection<ChildActivityItemModel>(childActivities);

                // The view supplies this callback. It receives true when at least one child passed
                // the active-child-program filter.
                ShowChildActivities?.Invoke(childActivities.Count > 0);

                RaisePropertyChanged(() => ChildActivityView);
                RaisePropertyChanged(() => IsMultiSelected);
                RaisePropertyChanged(() => IsSingleSelected);
                RaisePropertyChanged(() => IsSetStatusEnabled);
                RaisePropertyChanged(() => IsUpdateCommittedActivitiesEnabled);

                // Clearing the field lets the next selection skip the busy check and start
                // straight away.
                if (_buildChildActivitiesWorker != null)
                {
                    _buildChildActivitiesWorker.Dispose();
                    _buildChildActivitiesWorker = null;
                }
            };
            _buildChildActivitiesWorker.RunWorkerAsync();
        }

        private void DoOpenActivityReportSite(object item)
        {
            // Rows without a server ActivityId (0) have no report page, so the call does nothing
            // for them.
            var activity = item as ActivityItemModel;
            if (activity == null || activity.ActivityId == 0)
            {
                return;
            }

            // The numeric ActivityId is appended as text to the configured NatureReportSiteUrl
            // base, and the result is opened with the system's default handler.
            Process.Start(ConfigurationManager.AppSettings["NatureReportSiteUrl"] + activity.ActivityId.ToString());
        }

        private void DoShowLastCommitErrorCommand()
        {
            if (SelectedActivity == null)
            {
                return;
            }

            // Collects every non-blank error in the commit history of the selected activity, in
            // the order GetFor returns them. With no errors the message box is shown empty.
            var errors =
                _historyReadRepo.GetFor(SelectedActivity.Id)
                    .Where(x => !string.IsNullOrWhiteSpace(x.ErrorMessage))
                    .Select(x => x.ErrorMessage)
                    .ToList();
            MessageBox.Show(string.Join(Environment.NewLine, errors), "Besked", MessageBoxButton.OK);
        }

        /// <summary>
        /// Reads the logged-in user from ApplicationContext, so it must run after login. It
        /// restores the saved parent program, and that setter in turn restores the saved activity
        /// type. Setting SelectedView to LocalActivity then loads the first list.
        /// </summary>
        public void InitializeData()
        {
            User = ApplicationContext.Current.LoggedInUser.UserMetadata.NameInMunicipality;

            // init selection
            var userPreference = AppConfigManager.Instance.GetUserPreference();
            if (userPreference != null)
            {
                // The preference holds a program Identifier. It is ignored when that program is
                // not in Programs, for example when metadata is missing or the program is
                // inactive.
                var program = Programs.FirstOrDefault(x => x.Identifier == userPreference.ParentProgramIdentifier);
                if (program != null)
                {
                    this.SelectedProgram = program;
                }
            }
            this.SelectedView = ActivityState.LocalActivity;

            // Programs is rebuilt lazily, so this notification makes the bound list read it again
            // now that metadata may have arrived.
            RaisePropertyChanged("Programs");

            // clean up unused images
            Task.Factory.StartNew(() =>
            {
                CleanUpActivityImages();
            });
        }

        /// <summary>
        /// Passes the ActivityId of every local activity to ActivityHelper together with the images
        /// folder. The helper decides what to remove against that list.
        /// </summary>
        private void CleanUpActivityImages()
        {
            var searchActivityOnViewCriterion = new SearchActivityOnViewCriterion
            {
                ActivityState = ActivityState.LocalActivity
            };

            var localActivityIds = _activityService.Search(searchActivityOnViewCriterion).Select(p => p.ActivityId).ToList();
            ActivityHelper.CleanUpActivityImages(AppConfigManager.Instance.ActivityImagesFolderPath, localActivityIds);
        }

        /// <summary>
        /// Built once, on first access. The unread-count handlers find the entry with Id 6, so the
        /// Ids must stay stable. The initial label of that entry uses the count known at build
        /// time.
        /// </summary>
        public List<NavMenuItem> Menu => _menuItems ?? (_menuItems = new List<NavMenuItem>
        {
            new NavMenuItem()
            {
                Id = 1, Name = "Alle", 
                ImageSource = new Uri("/Images/All.png", UriKind.RelativeOrAbsolute)
            },
            new NavMenuItem()
            {
                Id = 2, Name = "Åbne", 
                ImageSource = new Uri("/Images/Opened.png", UriKind.RelativeOrAbsolute)
            },
            new NavMenuItem()
            {
                Id = 3, Name = "Lukkede", 
                ImageSource = new Uri("/Images/Closed.png", UriKind.RelativeOrAbsolute)
            },
            new NavMenuItem()
            {
                Id = 4, Name = "Indleverede (ajour)", 
                ImageSource = new Uri("/Images/Committed.png",UriKind.RelativeOrAbsolute)
            },
            new NavMenuItem()
            {
                Id = 5, 
                Name = "Indleverede (opdateret)", 
                ImageSource = new Uri("/Images/CommittedButChangedLocally.png", UriKind.RelativeOrAbsolute)
            },
            new NavMenuItem()
            {
                Id = 6, 
                Name = String.Format("Beskeder ({0} ulæste)", MessageList.UnreadCount), 
                ImageSource = new Uri("/Images/Email.png", UriKind.RelativeOrAbsolute)
            }
        });

        /// <summary>
        /// Define what way programs are structured and when they are allowed to show.
        /// </summary>
        private IEnumerable<ProgramStructure> AllPrograms
        {
            // Cached in _allprograms and rebuilt whenever the list is empty, so a failed or
            // premature load is tried again on the next access. First every program gets its
            // direct children. Then the top-level programs (ParentId 0) allowed for the user's
            // municipality are kept and flattened with their whole subtree. Programs allowed
            // directly are put in front of those, and duplicates by Identifier keep the first
            // entry. Example: top-level A is allowed and its child B is not, so B is still
            // included through A. A nested program C that is allowed directly is included through
            // the direct list.
            get
            {
                if (_allprograms == null || _allprograms.Count == 0)
                {
                    try
                    {
                        // Getting the whole structure
                        var tempAllPrograms = _programRepo.GetAll();
                        // Children are added to the instances returned by this GetAll call, which
                        // are then used for the flattening below.
                        foreach (var program in tempAllPrograms)
                        {
                            var children = tempAllPrograms.Where(p => p.ParentId == program.Identifier)
                                .ToList();

                            // add children
                            program.Children.AddRange(children);
                        }

                        //load top parent by checking authority and check children to see if user has access to it
                        tempAllPrograms = tempAllPrograms.Where(p => p.ParentId == 0 &&
                                                                     p.AllowedAuthorities.Contains(ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID))
                            .ToList();

                        // flatten it
                        tempAllPrograms = MainWindowViewModel.GetFlattenPrograms(tempAllPrograms);

                        // add all programs the municipality has access to at the beginning of the list
                        _allprograms = _programRepo.GetAll().Where(p => p.AllowedAuthorities.Contains(ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID)).ToList();

                        _allprograms.AddRange(tempAllPrograms);

                        _allprograms = _allprograms.GroupBy(p => p.Identifier).Select(p => p.First()).ToList();
                    }
                    catch (Exception e)
                    {
                        // Only a warning is logged. The list is returned as it stands, and while
                        // it is empty the next access tries again.
                        _log.Warn("Program metadata is not ready yet: " + e.Message);
                    }
                }

                return _allprograms;
            }
        }

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        private static List<ProgramStructure> GetFlattenPrograms(List<ProgramStructure> e)
        {
            // Relies on every program having a non-null Children list, because the recursion
            // descends into each one.
            return e.SelectMany(c => GetFlattenPrograms(c.Children)).Concat(e).ToList();
        }

        /// <summary>
        /// Active top-level programs sorted by SortOrder. The list is rebuilt while it is empty, so
        /// it fills in once AllPrograms can load.
        /// </summary>
        public ObservableCollection<ProgramStructure> Programs
        {
            get
            {
                if (_parentPrograms == null || _parentPrograms.Count == 0)
                {
                    _parentPrograms = new ObservableCollection<ProgramStructure>(AllPrograms.Where(x => x.Active && x.ParentId == 0).OrderBy(x => x.SortOrder));
                }

                return _parentPrograms;
            }
            set
            {
                if (Equals(value, _parentPrograms)) return;
                _parentPrograms = value;
                RaisePropertyChanged("Programs");
            }
        }

        public ObservableCollection<ProgramStructure> ActivityTypes
        {
            get
            {
                return _activityTypes;
            }
            set
            {
                _activityTypes = value;
                RaisePropertyChanged("ActivityTypes");
            }
        }

        /// <summary>
        /// A non-null program rebuilds ActivityTypes, may restore the saved activity type, and
        /// stores the program Identifier as the user's parent-program preference. Null only clears
        /// the selection and notifies.
        /// </summary>
        public ProgramStructure SelectedProgram
        {
            get { return _selectedProgram; }
            set
            {
                if (Equals(value, _selectedProgram)) return;
                _selectedProgram = value;
                if (value != null)
                {
                    // Top-level entries are the program's active direct children that are not
                    // stations. Stations are placed under their activity type below.
                    var activityTypes = AllPrograms.Where(x => x.Active && x.ParentId == value.Identifier && !x.HasStation)
                        .OrderBy(x => x.SortOrder)
                        .ToList();

                    // Each activity type is followed directly by its active stations. The index
                    // then skips over the inserted stations so that they are not expanded
                    // themselves. Example: types [T1, T2] where T1 has stations S1 and S2 give
                    // [T1, S1, S2, T2]. After index 0 the index jumps to 2, and the loop step
                    // moves it to T2 at 3.
                    for (var startIndex = 0; startIndex < activityTypes.Count; startIndex++)
                    {
                        var child = activityTypes[startIndex];
                        var stations = AllPrograms.Where(
                            x =>
                            x.HasStation && x.Active &&
                            x.ParentId == child.Identifier).ToList();

                        if (stations.Count > 0)
                        {
                            activityTypes.InsertRange(startIndex + 1, stations);
                            startIndex += stations.Count;
                        }
                    }

                    ActivityTypes = new ObservableCollection<ProgramStructure>(activityTypes);

                    // first
                    var up = AppConfigManager.Instance.GetUserPreference();
                    // The activity type is restored only when none has been chosen yet, which in
                    // practice is the first program selection. Later program changes leave
                    // _selectedActivityType as it was.
                    if (_selectedActivityType == null)
                    {
                        var child = activityTypes.FirstOrDefault(x => x.Identifier == up.ChildProgramIdentifier);
                        if (child != null)
                        {
                            // Going through the property instead of the field enables Add and
                            // stores the preference again.
                            SelectedActivityType = child;
                        }
                    }

                    // store
                    up.ParentProgramIdentifier = value.Identifier;
                    AppConfigManager.Instance.StoreUserPreference(up);
                }

                RaisePropertyChanged("SelectedProgram");
            }
        }

        /// <summary>
        /// A non-null type enables Add and saves its Identifier as the child-program preference.
        /// Null disables Add.
        /// </summary>
        public ProgramStructure SelectedActivityType
        {
            get { return _selectedActivityType; }
            set
            {
                if (Equals(value, _selectedActivityType)) return;
                _selectedActivityType = value;
                if (value != null)
                {
                    EnableAdd = true;

                    var up = AppConfigManager.Instance.GetUserPreference();
                    up.ChildProgramIdentifier = value.Identifier;
                    AppConfigManager.Instance.StoreUserPreference(up);
                }
                else
                {
                    EnableAdd = false;
                }
                
                RaisePropertyChanged("SelectedActivityType");
            }
        }

        /// <summary>
        /// There is no equality check, on purpose: assigning the current value is how the whole
        /// class reloads the list. The Message view loads the message list instead of searching
        /// activities.
        /// </summary>
        public ActivityState SelectedView
        {
            get { return _selectedView; }
            set
            {
                _selectedView = value;
                RaisePropertyChanged("ShowActivityList");
                RaisePropertyChanged("ShowMessageList");

                if (_selectedView != ActivityState.Message)
                {
                    GetFilteredActivities(value);
                }
                else
                {
                    MessageList.LoadData();
                }
            }
        }

        /// <summary>
        /// Runs SearchLocalActivitiesTask through a Worker that closes its dialog on success. The
        /// task hands its result to the activities local, and the completion handler then fills in
        /// display names and publishes the new list.
        /// </summary>
        private void GetFilteredActivities(ActivityState value)
        {
            var searchActivityOnViewCriterion = new SearchActivityOnViewCriterion
            {
                ActivityState = value,
                Keyword = string.Empty
            };

            List<ActivityItemModel> activities = null;
            var worker = new Worker(
                new ScenarioImpl("",
                        new SearchLocalActivitiesTask(searchActivityOnViewCriterion, _activityService, list => activities = list)), _log)
            {
                AutoCloseDialogOnSuccess = true,
                InvokeOnCompleteCloseButtonClicked = false
            };
            // Authorities, statuses, the LocationService.SVANA main areas and inventors are each
            // fetched once for the whole result. They are then matched per activity in memory.
            worker.WorkerCompleted += w =>
            {
                if (activities.Count > 0)
                {
                    var authorityIds = activities.Select(@do => @do.AuthorityId).Distinct().ToList();
                    var authorities = _authorityRepo.GetBy(authorityIds);

                    var statuses = _statusRepo.GetAll();

                    var svanaMainAreas = _mainAreaRepo.GetIdTextsByAuthorityId(LocationService.SVANA);

                    var allInventorIds = activities.SelectMany(dp => dp.InventorIds).Distinct().ToList();
                    var inventors = _inventorRepo.GetBy(allInventorIds);

                    foreach (var activity in activities)
                    {
                        var authority = authorities.FirstOrDefault(a => a.Id == activity.AuthorityId);
                        // When the authority is unknown, its numeric id is shown as text instead
                        // of a name.
                        activity.AuthorityName = authority != null ? authority.Name : activity.AuthorityId.ToString();

                        // Activities of LocationService.SVANA get the texts of their matching main
                        // areas appended. Example: LocationName "Mose" with area texts "Nord" and
                        // "Syd" becomes "Mose (Nord, Syd)".
                        if (activity.AuthorityId == LocationService.SVANA)
                        {
                            if (activity.MainAreaIds.Count > 0)
                            {
                                var activityAreaIdsInLookup = svanaMainAreas.Where(m => activity.MainAreaIds.Contains(m.Id)).Select(m => m.Text).ToList();
                                if (activityAreaIdsInLookup.Count > 0)
                                {
                                    activity.LocationName += string.Format(" ({0})", string.Join(", ", activityAreaIdsInLookup));
                                }
                            }
                        }

                        var status = statuses.FirstOrDefault(s => s.Id == activity.StatusId);
                        if (status != null)
                        {
                            // For status Id 20 only, completed activities show AlternativeName,
                            // falling back to Name when it is null. Every other status shows Name.
                            if (status.Id == 20)
                            {
                                if (activity.IsCompleted)
                                {
                                    activity.StatusName = status.AlternativeName ?? status.Name;
                                }
                                else
                                {
                                    activity.StatusName = status.Name;
                                }
                            }
                            else
                            {
                                activity.StatusName = status.Name;
                            }
                        }

                        // ParentProgramName is the grandparent when the parent itself has a
                        // non-zero ParentId that resolves. Otherwise it is the direct parent.
                        // Example: a station under activity type T under program P shows P. An
                        // activity type T directly under P also shows P.
                        var program = AllPrograms.FirstOrDefault(x => x.Identifier == activity.ProgramId);
                        if (program != null)
                        {
                            var parent = AllPrograms.FirstOrDefault(x => x.Identifier == program.ParentId);
                            if (parent != null)
                            {
                                var topParent = AllPrograms.FirstOrDefault(x => x.Identifier == parent.ParentId && parent.ParentId > 0);
                                activity.ParentProgramName = topParent == null ? parent.Name : topParent.Name;

                                // Inventor aliases are joined only when both the program and its
                                // parent resolve. Otherwise InventorNames keeps its earlier value.
                                var invNames = inventors.Where(i => activity.InventorIds.Contains(i.Identifier)).Select(i => i.Alias).ToList();
                                if (invNames.Count > 0)
                                {
                                    activity.InventorNames = string.Join(", ", invNames);
                                }
                            }
                        }
                    }
                }

                // sort it
                var up = AppConfigManager.Instance.GetUserPreference();
                // The saved column and direction drive ActivityComparer. When no sort column is
                // saved, the list keeps the order the search returned.
                if (!String.IsNullOrWhiteSpace(up.ActivityListSortColumn))
                {
                    activities.Sort(new ActivityComparer(up.ActivityListSortColumn, up.ActivityListSortDirection));
                }

                // A new collection replaces the old one, so the FilteredActivities and
                // FilteredActivitiesCount notifications both fire.
                FilteredActivities = activities == null ? new ObservableCollection<ActivityItemModel>() : new ObservableCollection<ActivityItemModel>(activities);
                RaisePropertyChanged(() => SelectedView);


                // Gør det muligt at beholde den valgte list
                if (_selectedActivityIds != null)
                {
                    // _selectedActivityIds is not cleared after use, so later reloads reselect the
                    // same rows for as long as they appear in the list.
                    var selectedActivityItem = FilteredActivities.Where(ex => _selectedActivityIds.Contains(ex.Id)).ToList();
                    if (UpdateSelectedActivities != null)
                    {
                        UpdateSelectedActivities(selectedActivityItem);
                    }
                }
            };
            worker.Run();
        }

        public MessageListViewModel MessageList
        {
            get; private set;
        }

        public ChildActivityViewModel ChildActivityView
        {
            get; private set;
        }

        /// <summary>
        /// Set by the view. DoSelectActivity calls it with true when there are children to show.
        /// </summary>
        public Action<bool> ShowChildActivities { get; set; }

        /// <summary>
        /// Set by the view to apply a selection to the grid, because selection is not bound two-way
        /// here.
        /// </summary>
        public Action<List<ActivityItemModel>> UpdateSelectedActivities { get; set; }

        public bool ShowMessageList
        {
            get
            {
                return SelectedView == ActivityState.Message;
            }
        }

        public bool ShowActivityList
        {
            get
            {
                return SelectedView != ActivityState.Message;
            }
        }

        public bool EnableAdd
        {
            get
            {
                return _enableAdd;
            }
            set
            {
                _enableAdd = value;
                RaisePropertyChanged("EnableAdd");
            }
        }

        /// <summary>
        /// The 10-inch tablet layout shows the count without parentheses.
        /// </summary>
        public string FilteredActivitiesCount
        {
            get
            {
                if (ScreenResolutionHelper.IsTablet10())
                {
                    return $"{FilteredActivities.Count} aktiviteter";
                }

                return $"({FilteredActivities.Count} aktiviteter)";
            }
        }

        public ObservableCollection<ActivityItemModel> FilteredActivities
        {
            get
            {
                // Never returns null, so count text and lookups work before the first load.
                return _filteredActivities ?? (_filteredActivities = new ObservableCollection<ActivityItemModel>());
            }
            set
            {
                _filteredActivities = value;

                RaisePropertyChanged(() => FilteredActivities);
                RaisePropertyChanged(() => FilteredActivitiesCount);
            }
        }

        /// <summary>
        /// Built from the entry assembly's file version on first access and cached. It stays null
        /// when there is no entry assembly, and is then retried on every access.
        /// </summary>
        public string VersionInformation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_versionInformation))
                {
                    var executingAssembly = Assembly.GetEntryAssembly();

                    // Use this to get the Application Path
                    if (executingAssembly != null && executingAssembly.Location != null)
                    {
                        var version = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                        _versionInformation = $"{version.ProductName} build {version.ProductVersion}";
                    }
                }

                return _versionInformation;
            }
        }

        /// <summary>
        /// Compares references. Any change, including to null, turns EnableCommitActivity on and
        /// refreshes the selection-dependent flags.
        /// </summary>
        public ActivityItemModel SelectedActivity
        {
            get { return _selectedActivity; }
            set
            {
                if (value == _selectedActivity) return;
                _selectedActivity = value;
                EnableCommitActivity = true;
                RaisePropertyChanged(() => SelectedActivity);
                RaisePropertyChanged(() => IsSingleSelected);
                RaisePropertyChanged(() => IsSetStatusEnabled);
            }
        }

        public ICommand AddActivityCommand
        {
            get { return _addActivityCommand ?? (_addActivityCommand = new DelegateCommand(DoAddActivity)); }
        }

        /// <summary>
        /// Needs an activity type to be selected, which EnableAdd enforces in the view. It throws
        /// ArgumentException when no definition exists for that type.
        /// </summary>
        private void DoAddActivity()
        {
            var activityDefinition = _activityDefinitionRepo.GetBy(this._selectedActivityType.Identifier);
            if (activityDefinition == null)
            {
                throw new ArgumentException("Cannot find activity definition for selected version");
            }

            foreach (var subActivity in activityDefinition.SubActivityDefinitionStructures)
            {
                // Reorders the registration definitions of the fetched definition in place, by
                // GroupIndicator and then SortOrder, before the editor sees them.
                subActivity.RegDefinitionStructures = subActivity.RegDefinitionStructures.OrderBy(x => x.GroupIndicator).ThenBy(a => a.SortOrder).ToList();
            }

            // add activity to inprogress list, when not saved, a new activity will be created
            var vm = _container.Resolve<ActivityViewModel>((new
            {
                activityDefinition = activityDefinition,
                activity = new ActivityStructure(),
                program = SelectedProgram,
                activityType = SelectedActivityType
            }));

            var view = _container.Resolve<IView<ActivityViewModel>>();
            view.SetContext(vm);
            view.ShowDialog();

            // A non-empty SaveActivityId means the dialog saved. The new activity becomes the row
            // to reselect after the reload. The view model is disposed either way.
            if (vm.SaveActivityId != Guid.Empty)
            {
                _selectedActivityIds = new List<Guid> { vm.SaveActivityId };
                SelectedView = _selectedView;
            }
            vm.Dispose();
        }

        public ICommand ChangeUserCommand { get; private set; }

        public ICommand BugReportCommand { get; private set; }

        public ICommand DownloadOfflineMapCommand { get; private set; }

        public ICommand ShowLastCommitErrorCommand { get; private set; }

        private void DoChangeUserCommand()
        {
            // The user picker is placed inside the active content grid instead of opening as a
            // separate window.
            var vm = _container.Resolve<SelectUserViewModel>();
            vm.ChangeUserAfterLoaded = true;

            AppWindowHelper.AddControlToCurrentActiveContentGrid(new SelectUserView { DataContext = vm });
        }

        public ICommand SearchActivityCommand => _searchActivityCommand ??
                                                                   (_searchActivityCommand = new DelegateCommand(DoSearchActivity));

        private void DoSearchActivity()
        {
            var vm = _container.Resolve<SearchActivityViewModel>();

            var view = new SearchActivityView { DataContext = vm, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            var res = view.ShowDialog();
            // Only an explicit true result counts. The downloaded activities become the selection
            // target and the list reloads.
            if (res.HasValue && res.Value)
            {
                _selectedActivityIds = vm.DownloadedActivityIds.ToList();
                SelectedView = _selectedView;
            }
        }

        public ICommand OpenActivityCommand => _openActivityCommand ??
                                                                   (_openActivityCommand = new DelegateCommand(DoOpenActivity));

        /// <summary>
        /// Loads the full activity and resolves both its activity type and that type's parent
        /// program from AllPrograms. Either one missing throws MissingMetadataException instead of
        /// opening the editor.
        /// </summary>
        private void DoOpenActivity()
        {
            if (SelectedActivity == null)
            {
                return;
            }

            var activityStructure = _readFacade.GetById(SelectedActivity.Id);

            var metaData = _activityDefinitionRepo.GetBy(this.SelectedActivity.ProgramId);

            var activityType = AllPrograms.FirstOrDefault(x => x.Identifier == SelectedActivity.ProgramId);
            if (activityType == null)
            {
                throw new MissingMetadataException("Cannot find activity type for the activity. Id: " + SelectedActivity.ProgramId);
            }

            var parentProgram = AllPrograms.FirstOrDefault(x => x.Identifier == activityType.ParentId);
            if (parentProgram == null)
            {
                throw new MissingMetadataException("Cannot find program for the activity. Id: " + activityType.ParentId);
            }

            var vm = _container.Resolve<ActivityViewModel>((new
            {
                activityDefinition = metaData,
                activity = activityStructure,
                program = parentProgram,
                activityType = activityType
            }));

            var view = _container.Resolve<IView<ActivityViewModel>>();
            view.SetContext(vm);
            view.ShowDialog();

            if (vm.SaveActivityId != Guid.Empty)
            {
                // Same save-and-reselect step as DoAddActivity.
                _selectedActivityIds = new List<Guid>() { vm.SaveActivityId };
                SelectedView = _selectedView;
            }
            vm.Dispose();
        }

        public bool EnableCommitActivity
        {
            get { return _enableCommitActivity; }
            set
            {
                _enableCommitActivity = value;
                RaisePropertyChanged("EnableCommitActivity");
            }
        }

        public ICommand CommitActivityCommand => _commitActivityCommand ??
                                                 (_commitActivityCommand = new DelegateCommand(DoCommitActivity));

        /// <summary>
        /// Works on _selectedActivities, not just SelectedActivity. If any selected activity has a
        /// status that is not editable, the whole commit is refused with an explanation. Otherwise
        /// all of them are sent together.
        /// </summary>
        private void DoCommitActivity()
        {
            // load the activityStructures, so we don't have to iterate these activities twice.
            var fullSelectedActivities = _readFacade.GetByIds(_selectedActivities.Select(x => x.Id).ToList()).ToList();

            // Some activity-statuses should not be editable, thus they are not to be commited
            var statusId = fullSelectedActivities.Select(x => x.StatusCode).Distinct().ToList();
            // Matches the read model's StatusCode values against status Ids and keeps only those
            // marked not editable.
            var notEditableStatuses = _statusRepo.GetAll().Where(x => !x.IsEditable && statusId.Contains(x.Id)).ToList();
            if (notEditableStatuses.Count > 0)
            {
                MessageBox.Show(
                        $"Én eller flere af de aktiviteter du forsøger at indlevere har en status, som ikke tillader at brugere redigerer dem. Det drejer sig om:{Environment.NewLine}{string.Join("; ", notEditableStatuses.Select(x => x.Name))}{Environment.NewLine}Da du ikke har ændret nogen informationer for aktiviteten lokalt, så giver det heller ikke meget mening at indlevere dem, da serveren allerede har de nyeste informationer. Hvis du indleverer ifm at indlevere ændrede status, så er det faktisk ikke nødvendigt. Ifm brugen af Sæt Status knappen, så opdateres aktiviteternes status med det samme på serveren som en del af processen og du behøves ikke efterfølgende indlevere",
                        "Indlever",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
            }
            else
            {
                // Dispatcher.CurrentDispatcher is the UI dispatcher here, because commands run on
                // the UI thread. The completion callback reloads the list and reselects the
                // committed rows.
                _activityCommitmentService.Commit(fullSelectedActivities, Dispatcher.CurrentDispatcher, true, _ => { }, () =>
                {
                    // Committed activities are looked up by their Identifier to recover their
                    // current local Ids for reselection.
                    _selectedActivityIds =
                        _readFacade.GetByIds(fullSelectedActivities.Select(x => x.Identifier))
                            .Select(x => x.Id)
                            .ToList();
                    SelectedView = _selectedView;
                });
            }
        }

        public ICommand SelectedActivitiesChangedCommand { get; private set; }

        public ICommand OpenActivityReportSiteCommand { get; private set; }

        public bool ShowChildActivitySection
        {
            get
            {
                return _showChildActivitySection;
            }
            set
            {
                if (value != _showChildActivitySection)
                {
                    _showChildActivitySection = value;
                    RaisePropertyChanged(() => ShowChildActivitySection);
                }
            }
        }

        /// <summary>
        /// True for one selected row or more, so it also holds when exactly one row is selected.
        /// </summary>
        public bool IsMultiSelected => _selectedActivities != null && _selectedActivities.Count > 0;
        /// <summary>
        /// True when there is a current row and either exactly one row is selected or the view has
        /// not reported a selection yet.
        /// </summary>
        public bool IsSingleSelected => SelectedActivity != null && (_selectedActivities == null || _selectedActivities.Count == 1);

        public bool IsSetStatusEnabled => IsMultiSelected;
        /// <summary>
        /// Every selected row must already have a server ActivityId greater than 0.
        /// </summary>
        public bool IsUpdateCommittedActivitiesEnabled => _selectedActivities != null && (_selectedActivities.Count > 0 && _selectedActivities.All(x => x.ActivityId > 0));

        public ICommand DeleteActivitiesCommand => _deleteActivitiesCommand ??
                                                                       (_deleteActivitiesCommand = new DelegateCommand(DoDeleteActivities));

        private void DoDeleteActivities()
        {
            // Every branch below needs at least one selected row.
            if (_selectedActivities == null || _selectedActivities.Count == 0)
            {
                return;
            }

            // With no committed rows, the method asks for confirmation and deletes directly. If
            // any row is Committed or CommittedButChangedLocally, it opens the deletion view
            // instead.
            if (!_selectedActivities.Any(x =>
                    x.LocalStatus == LocalActivityStatus.Committed || x.LocalStatus == LocalActivityStatus.CommittedButChangedLocally))
            {
                if (MessageBox.Show(
                        $"Vær opmærksom på du ikke har indleveret disse aktiviteter endnu. Er du sikker på du vil slette {_selectedActivities.Count} aktiviteter?",
                        "Slet aktiviteter", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // Rows with a server ActivityId are resolved to local Ids through the read
                    // facade, and local-only rows (ActivityId 0) use their Id directly. Distinct
                    // sends one command per activity. Example: rows {Id a, ActivityId 0} and {Id
                    // b, ActivityId 7} give one command for a and one for the Id the facade
                    // returns for 7.
                    var commands = _readFacade.GetByIds(_selectedActivities.Where(x => x.ActivityId != 0).Select(x => x.ActivityId)).ToList()
                        .Select(x => x.Id)
                        .Concat(_selectedActivities.Where(x => x.ActivityId == 0)
                            .Select(x => x.Id))
                        .Distinct()
                        .Select(id => new DeleteActivityCommand(id))
                        .Cast<CommandBase>()
                        .ToArray();

                    // All deletions go in one batch, followed by a reload.
                    _commandSender.SendBatch(commands);

                    SelectedView = _selectedView;
                }
            }
            else
            {
                var acts = _readFacade.GetByIds(_selectedActivities.Select(x => x.Id)).ToList();
                var vm = _container.Resolve<ActivityDeletionViewModel>(new
                {
                    delActs = acts
                });

                AppWindowHelper.AddControlToCurrentActiveContentGrid(new ActivityDeletionView { DataContext = vm });
            }
        }

        public ICommand SetStatusCommand => _setStatusCommand ??
                                                              (_setStatusCommand = new DelegateCommand(DoSetStatus));

        private void DoSetStatus()
        {
            // Needs both a current row and a non-empty selection, because the current row becomes
            // ParentActivity of the dialog.
            if (this.SelectedActivity == null || _selectedActivities == null || _selectedActivities.Count == 0)
            {
                return;
            }

            var acts = _readFacade.GetByIds(_selectedActivities.Select(x => x.Id)).ToList();
            var vm = _container.Resolve<ActivitySetStatusViewModel>(new
            {
                acts = acts
            });
            vm.ParentActivity = _activityService.GetActivityStructureById(SelectedActivity.Id);

            AppWindowHelper.AddControlToCurrentActiveContentGrid(new ActivitySetStatusView { DataContext = vm });
        }

        public ICommand ExportActivityCommand => _exportActivityCommand ??
                                                                       (_exportActivityCommand = new DelegateCommand(DoExportActivity));

        private void DoExportActivity()
        {
            if (_selectedActivities == null || _selectedActivities.Count == 0)
            {
                return;
            }

            // The default file name ends with a timestamp in the invariant yyyy-MM-dd-HH-mm
            // format, so the name is the same whatever the culture.
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "NaturAppl files (*.nat)|*.nat|All files (*.*)|*.*",
                FileName = "Naturdata – " + DateTime.Now.ToString("yyyy-MM-dd-HH-mm", CultureInfo.InvariantCulture)
            };
            var res = saveFileDialog.ShowDialog();
            if (!res.HasValue || !res.Value)
            {
                return;
            }

            var activityIds = _selectedActivities.Select(x => x.Id).ToList();
            var file = saveFileDialog.FileName;
            // Exports the local Ids of all selected rows into the chosen file through a Worker.
            var task = new ExportActivityTask(activityIds, file, _activityService, _readFacade);
            var worker = new Worker(new ScenarioImpl("", task), _log) { AutoCloseDialogOnSuccess = true, InvokeOnCompleteCloseButtonClicked = false };
            worker.Run();
        }

        public ICommand ImportActivityCommand => _importActivityCommand ??
                                                                       (_importActivityCommand = new DelegateCommand(DoImportActivity));

        private void DoImportActivity()
        {
            var openFileDialog = new OpenFileDialog { Filter = "NaturAppl files (*.nat)|*.nat|All files (*.*)|*.*" };
            var res = openFileDialog.ShowDialog();
            if (!res.HasValue || !res.Value)
            {
                return;
            }

            var file = openFileDialog.FileName;
            if (string.IsNullOrEmpty(file))
            {
                return;
            }

            try
            {
                // Check if there are activities in the file to blame before doing the import
                if (_activityService.CheckImportingActivitiesExist(file) &&
                    MessageBox.Show("Denne handling vil overskrive lokale besigtigelser. Vil du fortsætte med import?", string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }

                _activityService.ImportActivities(file);
                MessageBox.Show("Importen lykkedes.");

                // Reloads only after a successful import, so the new activities appear.
                SelectedView = _selectedView;
            }
            catch (Exception e)
            {
                _log.Error(e);
                MessageBox.Show("Der var fejli XML. Det kan skyldes at den PC der importeres til ikke har de same metadata som den PC der eksporteres fra. Prøv at logge ind for at få nyeste metadata og se om det vil hjælpe");
            }
        }

        public ICommand GetMetadataCommand => _getMetadataCommand ??
                                                                       (_getMetadataCommand = new DelegateCommand(DoGetMetadata));

        private void DoGetMetadata()
        {
            // Delegates to the startup runner, which downloads metadata and replaces the existing
            // metadata.
            _container.Resolve<IStartupRunner>().DownloadMetadataAndOverrideExistingOnes();
        }

        public ICommand UpdateCommittedActivitiesCommand => _updateCommittedActivitiesCommand ?? (_updateCommittedActivitiesCommand = new DelegateCommand(DoUpdateCommittedActivities));

        /// <summary>
        /// After confirmation and a token request, it fetches each selected activity from the
        /// server. Each fetch result deletes the local copy and saves the fetched one. The Worker
        /// closes its dialog 500 ms after success and then publishes ReselectParentActivityEvent,
        /// whose handler in SubscribeEvents reloads the list and reselects the refreshed rows.
        /// </summary>
        private void DoUpdateCommittedActivities()
        {
            if (_selectedActivities == null || _selectedActivities.Count == 0)
            {
                return;
            }

            var confirmationResult = MessageBox.Show(
                "Er du sikker på du vil opdatere disse Aktiviter? Det vil slette dem lokalt og hente nye versioner af dem på serveren. Du vil ikke kunne ændre denne beslutning senere og dine tidligere ændringer vil være tabt hvis de kun findes lokalt.",
                "NaturAppl",
                MessageBoxButton.YesNo);
            if (confirmationResult != MessageBoxResult.Yes)
            {
                return;
            }

            _requestSecurityToken.RequestToken(() =>
            {
                // Looks up the selected rows by their server ActivityId, inside the token
                // callback.
                var acts = _readFacade.GetByIds(_selectedActivities.Select(x => x.ActivityId)).ToList();

                // Each activity yields a list of one task, and SelectMany flattens them into the
                // sequence the scenario runs.
                var tasks = acts.SelectMany(x =>
                {
                    var getTask = new GetActivityByIdentifierTask(x.Identifier, result =>
                    {
                        var command = new DeleteActivityCommand(x.Id);
                        // Deleting before saving makes the fetched version replace the local one
                        // instead of sitting beside it.
                        _commandSender.Send(command);
                        _activityService.SaveLocallyNewActivity(result);
                    }, _log);

                    var res = new List<ITask>()
                    {
                        getTask
                    };

                    return res;
                });

                var worker = new Worker(new ScenarioImpl("Opdaterer aktiviteter", tasks), _log) { AutoCloseDialogOnSuccess = true, CloseDialogAfterMilliseconds = 500 };
                worker.WorkerCompleted += w =>
                {
                    // ActivityIds carries the server Identifiers, which the reselect handler maps
                    // back to the new local Ids.
                    _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(
                        new ReselectParentActivityEventData { ParentActivityId = SelectedActivity.Id, ChildActivityId = Guid.Empty, ActivityIds = acts.Select(x => x.Identifier).ToList() });
                };
                worker.Run();
            });
        }

        public void Dispose()
        {
            // Releases the three tokened subscriptions taken in SubscribeEvents.
            _eventAggregator.GetEvent<ReloadActivityListEvent>().Unsubscribe(_reloadActivityListSub);
            _eventAggregator.GetEvent<ReselectParentActivityEvent>().Unsubscribe(_reselectActivitySub);
            _eventAggregator.GetEvent<OfflineMapStatusUpdatedEvent>().Unsubscribe(_offlineMapStatusUpdatedSub);
        }

        public string User
        {
            get { return this._user; }
            set
            {
                if (this._user == value)
                {
                    return;
                }

                this._user = value;
                RaisePropertyChanged(() => this.User);
            }
        }

        public bool IsAdminInventor
        {
            get
            {
                // Checks for the role named by the AdminInventorRole app setting. It is false when
                // the user has no role list.
                return ApplicationContext.Current.LoggedInUser.UserMetadata.Roles != null &&
                       ApplicationContext.Current.LoggedInUser.UserMetadata.Roles.Contains(ConfigurationManager.AppSettings["AdminInventorRole"]);
            }
        }

        public ICommand OpenInventorListCommand => _openInventorListCommand ??
                                                                    (_openInventorListCommand = new DelegateCommand(DoOpenInventorList));

        private void DoOpenInventorList()
        {
            // Opens the admin inventor list as a modal dialog, with the view model and view both
            // resolved from the static container.
            var vm = Infrastructure.IoC.Container.Current.Resolve<ViewModels.Inventor.AdminInventorListViewModel>();
            var view = Infrastructure.IoC.Container.Current.Resolve<IView<ViewModels.Inventor.AdminInventorListViewModel>>();
            view.SetContext(vm);
            view.ShowDialog();
        }
    }
}
