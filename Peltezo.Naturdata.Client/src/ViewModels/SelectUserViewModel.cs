/*
 * Drives the user-selection popup: it lists the local user profiles from ApplicationContext and
 * lets the user pick, create or remove one, or cancel. Actions that leave the popup first remove
 * it by InstanceId. Picking a user runs a StartupUserSessionTask through a Worker and, on
 * completion, asks the IStartupRunner to check for missing data and start downloading. Creating a
 * user requests a new-user token whose callbacks either finish startup or reopen a fresh popup.
 * Removing a user opens a separate confirmation view and reloads Users when it reports back.
 */
using System;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.ViewModels.UserControls;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class SelectUserViewModel : NotificationObject
    {
        private readonly ICommand _createCommand;
        private readonly ICommand _selectCommand;
        private readonly ICommand _removeCommand;
        private readonly ICommand _cancelCommand;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly IStartupRunner _startupRunner;
        /// <summary>
        /// Snapshot of ApplicationContext.Current.UserMetadatas; a completed removal replaces it
        /// rather than editing it.
        /// </summary>
        private ObservableCollection<UserMetadata> _users;

        private readonly Guid _instanceId = Guid.NewGuid();
        private bool _allowCancel = true;

        public SelectUserViewModel(IRequestSecurityToken requestSecurityToken, IStartupRunner startupRunner)
        {
            if(requestSecurityToken == null)
                throw new ArgumentNullException("requestSecurityToken");

            if(startupRunner == null)
                throw new ArgumentNullException("startupRunner");

            _startupRunner = startupRunner;
            _requestSecurityToken = requestSecurityToken;
            _users = new ObservableCollection<UserMetadata>(ApplicationContext.Current.UserMetadatas);
            _createCommand = new DelegateCommand(DoCreateCommand);
            _selectCommand = new DelegateCommand<UserMetadata>(DoSelectCommand);
            _removeCommand = new DelegateCommand<UserMetadata>(DoRemoveCommand);
            _cancelCommand = new DelegateCommand(DoCancelCommand);
            // Taken from App.ApplicationReady once, at construction; this class doesn't update it
            // later.
            AllowCancel = App.ApplicationReady;
            AllowRemove = !ApplicationContext.Current.LoggedInUser.IsAuthenticated; // Ska ej kunna ta ut sin egen
        }

        public bool AllowCancel
        {
            get { return _allowCancel; }
            set {
                _allowCancel = value;
                RaisePropertyChanged("AllowCancel");
            }
        }

        /// <summary>
        /// Unlike AllowCancel it raises no PropertyChanged, so its value is in effect fixed by the
        /// constructor.
        /// </summary>
        public bool AllowRemove { get; set; }

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        /// <summary>
        /// False by default; set true on the popup reopened from the create flow, and passed to
        /// StartupUserSessionTask when a user is picked.
        /// </summary>
        public bool ChangeUserAfterLoaded { get; set; }

        private void DoCreateCommand()
        {
            AppWindowHelper.RemovePopupControl(_instanceId);
            // The first callback installs the components for the data location, dispatches the
            // application-ready event with true, and then checks for missing data. The second
            // resolves a new instance of this view model with ChangeUserAfterLoaded set and shows
            // it again, since this popup has already been removed.
            _requestSecurityToken.RequestNewUserToken(() =>
                                                      {
                                                          IoC.Container.InstallComponentDependingOnDataLocation();
                                                          _startupRunner.DispatchApplicationReadyEvent(true);
                                                          _startupRunner.CheckDataIsMissingAndStartDownloadingDataIfNot();
                                                      }, () =>
                                                      {
                                                          var selectUserViewModel = IoC.Container.Current.Resolve<SelectUserViewModel>();
                                                          selectUserViewModel.ChangeUserAfterLoaded = true;
                                                          AppWindowHelper.AddControlToCurrentActiveContentGrid(new SelectUserView {DataContext = selectUserViewModel});
                                                      });
        }

        private void DoSelectCommand(UserMetadata user)
        {
            AppWindowHelper.RemovePopupControl(_instanceId);
            var logInUser = new StartupUserSessionTask(user, ChangeUserAfterLoaded);
            var worker = new Worker(new ScenarioImpl("", new StartupUserSessionTask[] { logInUser }), Logger.Current) { AutoCloseDialogOnSuccess = true, InvokeOnCompleteCloseButtonClicked = false, InvokeOnCompleteAfterClosingDialog = true, CloseDialogAfterMilliseconds = 0 };
            // Subscribed before Run, so the data check is already attached whenever the worker
            // reports completion.
            worker.WorkerCompleted += w => _startupRunner.CheckDataIsMissingAndStartDownloadingDataIfNot();
            worker.Run();
        }

        private void DoRemoveCommand(UserMetadata user)
        {
            // The chosen user is handed to the container as a typed constructor argument for the
            // resolved RemoveLocalUserViewModel.
            var removeLocalViewModel = IoC.Container.Current.Resolve<RemoveLocalUserViewModel>(new TypedArgument<UserMetadata>(user));
            AppWindowHelper.AddControlToCurrentActiveContentGrid(new RemoveLocalUserView { DataContext = removeLocalViewModel });
            // Removed replaces Users with a fresh copy of the context's list, so the bound view no
            // longer shows the removed profile.
            removeLocalViewModel.Removed = () =>
                                           {
                                               Users = new ObservableCollection<UserMetadata>(ApplicationContext.Current.UserMetadatas);
                                           };
        }

        private void DoCancelCommand()
        {
            AppWindowHelper.RemovePopupControl(_instanceId);
        }

        public ObservableCollection<UserMetadata> Users
        {
            get { return _users; }
            set
            {
                _users = value;
                // Raises the change so a view bound to Users picks up the replacement collection.
                RaisePropertyChanged(() => Users);
            }
        }

        public ICommand CreateCommand
        {
            get { return _createCommand; }
        }

        public ICommand SelectCommand
        {
            get { return _selectCommand; }
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand; }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }
    }
}
