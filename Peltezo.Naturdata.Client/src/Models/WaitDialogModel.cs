/*
 * Backs a wait dialog that lists running tasks and lets the user stop them, run an extra action,
 * view the messages of failed tasks and close the dialog. Property setters raise change
 * notifications for data binding. Setting Status recomputes the error list from ProcessModels, so
 * ProcessModels must be filled before Status changes for the show-errors button to reflect
 * failures. The dialog is found in the popup host by InstanceId, which both removal paths pass to
 * AppWindowHelper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AutoMapper;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.Models
{
    public class WaitDialogModel : NotificationObject
    {
        /// <summary>
        /// Generated once per model and never changed, so every removal call targets the popup this
        /// model belongs to.
        /// </summary>
        private readonly Guid _instanceId = Guid.NewGuid();

        public System.Guid InstanceId
        {
            get { return _instanceId; }
        }

        public WaitDialogModel()
        {
        }

        public Action<WaitDialogModel> OnCompleted { get; set; }
        public Action AdditionalAction { get; set; }
        public bool ProcessRunFailWithHandled { get; set; }

        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        private ProcessStatus _status;

        public ProcessStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
                // Only a Status change updates the show-errors button, so tasks that fault later
                // leave it unchanged until Status is set again.
                UpdateErrors();
            }
        }

        private bool _isStopping;

        public bool IsStopping
        {
            get { return _isStopping; }
            set
            {
                // The equality guard skips notifications for unchanged values, so CanStop is
                // re-raised only when the flag really flips.
                if (value == _isStopping)
                    return;
                _isStopping = value;
                RaisePropertyChanged("IsStopping");
                RaisePropertyChanged("CanStop");
            }
        }

        public bool CanStop
        {
            get { return !_isStopping; }
        }

        private ObservableCollection<RunningTaskModel> _processModels;

        public ObservableCollection<RunningTaskModel> ProcessModels
        {
            get { return _processModels; }
            set
            {
                _processModels = value;
                RaisePropertyChanged("ProcessModels");
            }
        }

        private System.Windows.Input.ICommand _removeDialogCommand;

        public System.Windows.Input.ICommand RemoveDialogCommand
        {
            // Created on first get and then reused, so bindings always receive the same command
            // instance.
            get { return _removeDialogCommand ?? (_removeDialogCommand = new DelegateCommand(RemoveDialog)); }
        }

        private System.Windows.Input.ICommand _additionalCommand;

        public System.Windows.Input.ICommand AdditionalCommand
        {
            get { return _additionalCommand ?? (_additionalCommand = new DelegateCommand(() =>
            {
                // With no action assigned the command does nothing.
                if (AdditionalAction == null)
                    return;
                AdditionalAction();
            })); }
        }

        public bool CloseDialogOnStop { get; set; }

        private System.Windows.Input.ICommand _stopCommand;

        public System.Windows.Input.ICommand StopCommand
        {
            get { return _stopCommand ?? (_stopCommand = new DelegateCommand(() =>
            {
                // Stopping only sets the flag for whatever is watching it. The dialog closes at
                // once only when CloseDialogOnStop is true, and this path never invokes
                // OnCompleted.
                IsStopping = true;
                if (CloseDialogOnStop)
                    AppWindowHelper.RemovePopupControl(_instanceId);
            })); }
        }

        private void RemoveDialog()
        {
            // The popup is removed before OnCompleted runs, so the callback runs with the dialog
            // already gone and receives this model to tell which dialog finished.
            AppWindowHelper.RemovePopupControl(_instanceId);
            if (OnCompleted != null)
                OnCompleted(this);
        }

        private string _additionalButtonLabel;

        public string AdditionalButtonLabel
        {
            get { return _additionalButtonLabel; }
            set
            {
                if (value == _additionalButtonLabel)
                    return;
                _additionalButtonLabel = value;
                base.RaisePropertyChanged(() => AdditionalButtonLabel);
            }
        }

        private bool _additionalButtonVisible;

        public bool AdditionalButtonVisible
        {
            get { return _additionalButtonVisible; }
            set
            {
                if (value == _additionalButtonVisible)
                    return;
                _additionalButtonVisible = value;
                base.RaisePropertyChanged(() => AdditionalButtonVisible);
            }
        }

        private IEnumerable<string> _errors;

        private void UpdateErrors()
        {
            // When ProcessModels is null or empty, the previous error list and button state are
            // kept.
            if (_processModels != null && _processModels.Count > 0)
            {
                // This query is deferred, so ShowErrors re-runs it against the collection's
                // current contents and each task's current Result, while the button's visibility
                // reflects only the last Status change.
                _errors = _processModels.Where(p => p.Result != null && p.Result.Status == ProcessStatus.Fault)
                                        .Select(p => p.Result.ErrorMessage);
                ShowErrorsButtonVisible = _errors.Count() > 0;
            }
        }

        private System.Windows.Input.ICommand _showErrorsCommand;

        public System.Windows.Input.ICommand ShowErrorsCommand
        {
            get { return _showErrorsCommand ?? (_showErrorsCommand = new DelegateCommand(ShowErrors)); }
        }

        private void ShowErrors()
        {
            // Relies on _errors having been set by UpdateErrors, which happens only when Status is
            // set while ProcessModels holds at least one task.
            if (_errors.Count() > 0)
            {
                string errorList = string.Empty;
                // Example: one fault gives "msg \n\n", while two give "1. first \n\n2. second
                // \n\n".
                if (_errors.Count() == 1)
                    errorList += string.Format("{0} \n\n", _errors.FirstOrDefault());
                else
                {
                    var i = 1;
                    foreach (var ex in _errors)
                        errorList += string.Format("{0}. {1} \n\n", i++, ex);
                }
                // The detail view goes into the current active content grid rather than through
                // this dialog's popup id.
                AppWindowHelper.AddControlToCurrentActiveContentGrid(new ErrorMessageDetailView(errorList));
            }
        }

        /// <summary>
        /// Despite its name, this is the backing field for ShowErrorsButtonVisible.
        /// </summary>
        private bool _isErrorsShown;
        public bool ShowErrorsButtonVisible
        {
            get { return _isErrorsShown; }
            set
            {
                if (value == _isErrorsShown)
                    return;
                _isErrorsShown = value;
                base.RaisePropertyChanged(() => ShowErrorsButtonVisible);
            }
        }
    }
}
