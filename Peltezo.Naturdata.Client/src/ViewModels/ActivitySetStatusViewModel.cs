/*
 * Drives a popup that changes the status code of a batch of activities. The constructor copies the
 * activities and calls CalculateInformation. That method counts the ones not yet committed or
 * changed, and counts those whose status is not a FromStatusID of any action role for the
 * logged-in user. It groups the rest by status code into one ActivityWithPossibleActionViewModel
 * per status, each with the actions allowed from it. UpdateCommand first commits changed editable
 * activities, then requests a security token whose callback is Run. Run sends one status change
 * task per allowed activity, then closes the popup and publishes ReselectParentActivityEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Lily.Extensions;


namespace Peltezo.Naturdata.Client.ViewModels
{
    public class ActivitySetStatusViewModel : NotificationObject
    {
        private readonly List<ActivityStructure> _activities;
        /// <summary>
        /// Activities the user may act on, keyed by status code; assigned only in
        /// CalculateInformation.
        /// </summary>
        private Dictionary<int, List<ActivityStructure>> _actByStatusCode;
        private readonly IStatusRepository _statusRepo;
        private readonly IActionRoleRepository _actionRoleRepo;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly ICommandSender _commandSender;
        private readonly IEventAggregator _eventAggregator;
        private readonly IActivityCommitmentService _activityCommitmentService;
        private readonly IActivityReadModelFacade _readModelFacade;
        private readonly ActivityStatusChecker _statusChecker;

        private int _totalCount;
        private int _uncommittedCount;
        private int _userNotHaveRightCount;
        private readonly System.Windows.Input.ICommand _cancelCommand;
        private readonly ICommand _updateCommand;
        /// <summary>
        /// Identifies this popup to AppWindowHelper.RemovePopupControl; both the cancel command and
        /// the worker completion close the popup by this id.
        /// </summary>
        private readonly Guid _instanceId = Guid.NewGuid();

        public ActivitySetStatusViewModel(IEnumerable<ActivityStructure> acts,
            IStatusRepository statusRepo, IActionRoleRepository actionRoleRepo,
            IRequestSecurityToken requestSecurityToken, ICommandSender commandSender,
            IEventAggregator eventAggregator, IActivityCommitmentService activityCommitmentService, IActivityReadModelFacade readModelFacade, ActivityStatusChecker statusChecker)
        {
            if (acts == null) throw new ArgumentNullException("acts");
            if (statusRepo == null) throw new ArgumentNullException("statusRepo");
            if (actionRoleRepo == null) throw new ArgumentNullException("actionRoleRepo");
            if (requestSecurityToken == null) throw new ArgumentNullException("requestSecurityToken");
            if (commandSender == null) throw new ArgumentNullException("commandSender");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            if (activityCommitmentService == null) throw new ArgumentNullException("activityCommitmentService");
            if (readModelFacade == null) throw new ArgumentNullException("readModelFacade");
            if (statusChecker == null) throw new ArgumentNullException("statusChecker");

            _activityCommitmentService = activityCommitmentService;
            _eventAggregator = eventAggregator;
            _commandSender = commandSender;
            _statusRepo = statusRepo;
            _actionRoleRepo = actionRoleRepo;
            _requestSecurityToken = requestSecurityToken;
            _readModelFacade = readModelFacade;
            _statusChecker = statusChecker;

            // Copied to a list because the activities are queried several times, in
            // CalculateInformation and in DoUpdateCommand.
            _activities = acts.ToList();

            _cancelCommand = new DelegateCommand(() => AppWindowHelper.RemovePopupControl(_instanceId));
            _updateCommand = new DelegateCommand(DoUpdateCommand);

            // Runs last because it reads the repositories assigned above and
            // ApplicationContext.Current.LoggedInUser.
            CalculateInformation();
        }

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        /// <summary>
        /// Changed activities that IsEditable still accepts are committed before any status change.
        /// The token is then requested from the Commit callback. When nothing needs committing, the
        /// token is requested directly and Run is its callback either way.
        /// </summary>
        private void DoUpdateCommand()
        {
            var notCommittedActs =
                _activities.Where(
                    x =>
                        x.LocalStatus == LocalActivityStatus.Changed && _statusChecker.IsEditable(x))
                    .ToList();
            if (notCommittedActs.Count > 0)
            {
                _activityCommitmentService.Commit(
                notCommittedActs,
                System.Windows.Threading.Dispatcher.CurrentDispatcher,
                false,
                hasFailedTask =>
                {
                    // A failed commit task stops here, so the waiting dialog stays and no token is
                    // requested, meaning no status is changed.
                    if (hasFailedTask) return;
                    AppWindowHelper.KillWaitingDialog();
                    _requestSecurityToken.RequestToken(Run);
                }, null);
                // Returning keeps the token from being requested a second time, since the callback
                // above already does that.
                return;
            }

            _requestSecurityToken.RequestToken(Run);
        }

        private void Run()
        {
            var tasks = new List<ITask>();

            var activityIdsInActsByStatusCode =
                ActivityWithPossibleActionViewModels
                    .SelectMany(x => x.Acts)
                    .Select(x => x.Id)
                    .ToList();

            // The status is re-read through the read model instead of from the snapshot. Because
            // && binds tighter than ||, this keeps Committed activities, or Changed ones that
            // IsEditable rejects.
            var allowedActs =
                    _readModelFacade.GetByIds(activityIdsInActsByStatusCode)
                        .Where(x => x.LocalStatus == LocalActivityStatus.Committed || x.LocalStatus == LocalActivityStatus.Changed && !_statusChecker.IsEditable(x))
                        .Select(x => x.Id)
                        .ToList();

            foreach (var vm in ActivityWithPossibleActionViewModels)
            {
                // Only the first selected action of a group is used; a group with no selection
                // adds no tasks.
                var selectedActionVM = vm.Actions.FirstOrDefault(t => t.IsSelected);
                if (selectedActionVM == null) continue;

                var selectedAction = _actionRoleRepo.GetBy(selectedActionVM.Action.ActionID);

                // Each task receives a delegate that sends a ChangeActivityStatusCodeCommand
                // through the command sender for the given id, status code and alternative flag.
                tasks.AddRange(
                    vm.Acts
                        .Where(x => allowedActs.Contains(x.Id))
                        .Select(x => new UpdateActivityStatusTask(
                            x,
                            selectedAction,
                                    (id, statusCode, isAlternative) =>
                                    {
                                        _commandSender.Send(new ChangeActivityStatusCodeCommand(id, statusCode, isAlternative));
                                    },
                            Logger.Current)));
            }

            // The list may be empty when no group has a selected action.
            var scenario = new ScenarioImpl("", tasks);

            var worker = new Worker(scenario, Logger.Current) { InvokeOnCompleteCloseButtonClicked = true };
            // On completion the popup is closed and the parent is reselected with the identifiers
            // of the allowed activities only. ParentActivity is dereferenced here, so it has to be
            // set before the worker finishes.
            worker.WorkerCompleted += w =>
            {
                AppWindowHelper.RemovePopupControl(_instanceId);
                var ids =
                    ActivityWithPossibleActionViewModels.SelectMany(
                        x => x.Acts.Where(x2 => allowedActs.Contains(x2.Id)))
                        .Select(x => x.Identifier)
                        .ToList();

                _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(new ReselectParentActivityEventData
                {
                    ParentActivityId = ParentActivity.Id,
                    ChildActivityId = Guid.Empty,
                    ActivityIds = ids
                });
            };
            worker.Run();
        }


        /// <summary>
        /// Every activity lands in exactly one bucket. Example: of 10 activities, 2 neither
        /// Committed nor Changed give _uncommittedCount 2. Of the other 8, 3 whose StatusCode is
        /// not among the roles' FromStatusID give _userNotHaveRightCount 3. The remaining 5 are
        /// grouped by StatusCode.
        /// </summary>
        private void CalculateInformation()
        {
            _totalCount = _activities.Count;
            _uncommittedCount =
                _activities.Count(x => x.LocalStatus != LocalActivityStatus.Committed && x.LocalStatus != LocalActivityStatus.Changed);

            // The roles come from the logged-in user's role names, and fromStatuses holds each
            // status code those roles can move an activity out of.
            var roles = _actionRoleRepo.GetByRoleNames(ApplicationContext.Current.LoggedInUser.UserMetadata.Roles);
            var fromStatuses = roles.Select(t => t.FromStatusID).Distinct().ToList();

            _userNotHaveRightCount =
                _activities.Count(
                    x =>
                        (x.LocalStatus == LocalActivityStatus.Committed ||
                         x.LocalStatus == LocalActivityStatus.Changed) &&
                        !fromStatuses.Contains(x.StatusCode));

            _actByStatusCode =
                _activities.Where(
                    x =>
                        (x.LocalStatus == LocalActivityStatus.Committed ||
                         x.LocalStatus == LocalActivityStatus.Changed) &&
                        fromStatuses.Contains(x.StatusCode)).GroupBy(x => x.StatusCode).ToDictionary(
                            x => x.Key,
                            x => x.ToList());

            var actionViewModels = new List<ActivityWithPossibleActionViewModel>();

            foreach (var idValue in _actByStatusCode.Where(x => x.Value.Count > 0))
            {
                // Actions are matched to the status record's Id, looked up by the group's status
                // code.
                var currentStatus = _statusRepo.GetBy(idValue.Key);

                var acts = idValue.Value;
                var actions =
                    roles.Where(p => p.FromStatusID == currentStatus.Id)
                        .ToList();

                actionViewModels.Add(
                        new ActivityWithPossibleActionViewModel(acts, actions, currentStatus));
            }

            ActivityWithPossibleActionViewModels = new ObservableCollection<ActivityWithPossibleActionViewModel>(actionViewModels);
            // True only when at least one committed or changed activity has a status the user can
            // move from.
            CanChangeStatus = ActivityWithPossibleActionViewModels.Count > 0;
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public ICommand UpdateCommand
        {
            get { return _updateCommand; }
        }

        public string TotalMessage
        {
            get { return string.Format("Du har bedt om at opdatere status for {0} aktiviteter", _totalCount); }
        }

        public string UncommittedMessage
        {
            get { return string.Format("{0} af disse aktiviteter er ikke indleverede og status kan derfor ikke ændres.", _uncommittedCount); }
        }

        /// <summary>
        /// The warning lines are visible only when their count is above zero.
        /// </summary>
        public bool UncommittedVisible
        {
            get { return _uncommittedCount > 0; }
        }

        public string UserNotHaveRightMessage
        {
            get { return string.Format("{0} af disse aktiviteter har du ikke de nødvendige rettigheder til at ændre status for.", _userNotHaveRightCount); }
        }

        public bool UserNotHaveRightVisible
        {
            get { return _userNotHaveRightCount > 0; }
        }

        /// <summary>
        /// Replaced only by CalculateInformation, which runs in the constructor; this setter raises
        /// no change notification.
        /// </summary>
        public ObservableCollection<ActivityWithPossibleActionViewModel> ActivityWithPossibleActionViewModels{
            get;
            set;
        }

        public bool CanChangeStatus
        {
            get; set;
        }

        /// <summary>
        /// Read in the worker completion handler of Run for the reselect event.
        /// </summary>
        public ActivityStructure ParentActivity
        {
            get;
            set;
        }
    }
}
