/*
 * Confirmation popup for removing a saved local user. RemoveCommand asks ApplicationContext to
 * remove the metadata, including the data folder when IncludeDataFolder is set. It then closes the
 * popup by its instance id and invokes Removed so the caller can update its list. CancelCommand
 * only closes the popup.
 */
using System;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels.UserControls
{
    public class RemoveLocalUserViewModel : NotificationObject
    {
        private readonly Guid _instanceId = Guid.NewGuid();

        private readonly UserMetadata _userMetadata;

        private readonly ICommand _cancelCommand;
        private readonly ICommand _removeCommand;

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        public string Title
        {
            get
            {
                // Rebuilt from the user's common name on every read.
                var title = "Vil du fjerne brugeren \"" + _userMetadata.CommonName + "\" fra din NaturAppl klient?";
                return title;
            }
        }

        public RemoveLocalUserViewModel(UserMetadata userMetadata)
        {
            _userMetadata = userMetadata;

            _cancelCommand = new DelegateCommand(DoCancel);
            _removeCommand = new DelegateCommand(DoRemove);
        }

        private void DoCancel()
        {
            AppWindowHelper.RemovePopupControl(_instanceId);
        }

        /// <summary>
        /// Removes the user first, then closes the popup, then notifies the caller through Removed,
        /// which may be null.
        /// </summary>
        private void DoRemove()
        {
            ApplicationContext.Current.RemoveUserMetadata(_userMetadata, IncludeDataFolder);
            DoCancel();

            // Remove from userList.
            if (Removed != null)
            {
                Removed();
            }
        }

        public Action Removed { get; set; }
        /// <summary>
        /// Read only when removal runs, so it must be set before RemoveCommand executes.
        /// </summary>
        public bool IncludeDataFolder { get; set; }

        #region Commands
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand;
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                return _removeCommand;
            }
        }
        #endregion
    }
}
