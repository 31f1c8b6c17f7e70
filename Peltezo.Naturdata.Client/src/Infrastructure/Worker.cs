/*
 * Runs an IScenario on a BackgroundWorker, optionally inside a wait popup in the active grid, and
 * reports the outcome through WorkerCompleted, WorkerFailed or WorkerException. Run builds the
 * popup and its WaitDialogModel, and DoWork then stores the scenario's resulting status in
 * _processStatus away from the UI thread. RunWorkerCompleted uses that status and any recorded
 * exception to choose the event to raise, and decides whether to enable the close button or remove
 * the popup. The flags set before Run decide when WorkerCompleted fires: at once, after an
 * automatic close, or from the dialog's completion callback.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using log4net;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class Worker
    {

        public delegate void WorkerCompletedHandler(WaitDialogModel waitDialogModel);
        public delegate void WorkerExceptionHandler(Exception exception);

        public delegate void WorkerFailedHandler(ProcessStatus status);

        public event WorkerCompletedHandler WorkerCompleted;
        public event WorkerExceptionHandler WorkerException;
        public event WorkerFailedHandler WorkerFailed;

        private Grid _parent;
        private BackgroundWorker _worker;

        private WaitPopup _waitBox;
        private WaitDialogModel _waitModel;
        private ProcessStatus _processStatus;

        private Exception _exception;

        private readonly ILog _log;
        private readonly IScenario _workProcess;

        public Worker(IScenario workProcess, ILog log)
        {
            if (workProcess == null)
            {
                throw new ArgumentNullException("workProcess");
            }

            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            _workProcess = workProcess;
            _log = log;
            ShowPopup = true;
            InvokeOnCompleteCloseButtonClicked = false;

            // This first subscriber records each reported exception so that RunWorkerCompleted can
            // skip the normal completion path. Handlers added later run after it.
            WorkerException += (e) =>
            {
                _exception = e;
                _log.Error(e.Message, e);
            };
        }

        public bool IsRunning
        {
            get { return _processStatus == ProcessStatus.Running; }
        }

        public bool ShowPopup { get; set; }

        public bool AutoCloseDialogOnSuccess { get; set; }

        public int CloseDialogAfterMilliseconds { get; set; }

        public bool InvokeOnCompleteCloseButtonClicked { get; set; }

        public bool InvokeOnCompleteAfterClosingDialog { get; set; }

        public bool CloseDialogOnStop { get; set; }

        public void Cancel()
        {
            // CancelAsync only sets CancellationPending, which DoWork does not read; the model's
            // IsStopping flag is set alongside it.
            if (_worker != null && _worker.WorkerSupportsCancellation && _worker.IsBusy)
            {
                RemovePopup();
                _waitModel.IsStopping = true;
                _worker.CancelAsync();
            }
        }

        public void Run()
        {

            if (ShowPopup)
            {
                _parent = AppWindowHelper.CurrentActiveGrid;

                // With no active grid to host the popup, Run returns without starting any work or
                // raising any event.
                if (_parent == null)
                {
                    return;
                }

                _waitModel = new WaitDialogModel
                                 {
                                     Title = _workProcess.Title,
                                     Status = ProcessStatus.Running,
                                     CloseDialogOnStop = CloseDialogOnStop
                                 };

                if (InvokeOnCompleteCloseButtonClicked)
                {
                    // The model's OnCompleted callback then raises the completed event, and
                    // CompleteWorker does not raise it itself.
                    _waitModel.OnCompleted = (w) => OnWorkerCompleted();
                }

                _waitBox = new WaitPopup
                               {
                                   DataContext = _waitModel
                               };

                AppWindowHelper.AddControlToCurrentActiveContentGrid(_waitBox);
                // The close button stays disabled until the run ends.
                _waitBox.TurnCloseButton(false);
            }

            _worker = new BackgroundWorker {WorkerSupportsCancellation = true};
            _worker.DoWork += DoWork;
            _worker.RunWorkerCompleted += RunWorkerCompleted;

            try
            {
                // Status and exception are reset before each start, so a reused Worker does not
                // see the previous run's outcome.
                _processStatus = ProcessStatus.Running;
                _exception = null;
                _worker.RunWorkerAsync();
            }
            catch (Exception exception)
            {
                OnWorkerException(exception);
            }
        }

        private void OnWorkerCompleted()
        {
            if (WorkerCompleted != null)
            {
                WorkerCompleted(_waitModel);
            }
        }

        private void OnWorkerFailed()
        {
            if (WorkerFailed != null)
            {
                WorkerFailed(_processStatus);
            }
        }

        private void OnWorkerException(Exception exception)
        {
            if (WorkerException != null)
            {
                WorkerException(exception);
            }
        }

        private void CompleteWorker(RunWorkerCompletedEventArgs e)
        {
            // An error carried in the completion arguments goes to WorkerException without the
            // popup being touched.
            if (e.Error != null)
            {
                OnWorkerException(e.Error);
                return;
            }
            //Complete finish
            if (_processStatus == ProcessStatus.Success || _processStatus == ProcessStatus.SuccessWithWarning)
            {
                // Only Success and SuccessWithWarning count as completion. With both invoke flags
                // false, the event fires here; with only InvokeOnCompleteAfterClosingDialog set,
                // it fires after the popup is removed below, and only when
                // AutoCloseDialogOnSuccess is set.
                if (!InvokeOnCompleteCloseButtonClicked && !InvokeOnCompleteAfterClosingDialog)
                {
                    OnWorkerCompleted();
                }

                if (AutoCloseDialogOnSuccess)
                {
                    if (CloseDialogAfterMilliseconds != 0)
                    {
                        // This sleeps on the thread that raised completion, which is the UI thread
                        // when Run was called from it, before the popup is removed.
                        Thread.Sleep(CloseDialogAfterMilliseconds);
                    }

                    RemovePopup();

                    if (!InvokeOnCompleteCloseButtonClicked && InvokeOnCompleteAfterClosingDialog)
                    {
                        OnWorkerCompleted();
                    }

                }
                else
                {
                    // Without auto-close, the user dismisses the popup with the now enabled close
                    // button.
                    if (_waitBox != null)
                    {
                        _waitBox.TurnCloseButton(true);
                    }
                }

            }
            else
            {
                //Failure or cancel.
                OnWorkerFailed();
                if (_waitBox != null)
                {
                    _waitBox.TurnCloseButton(true);
                }
            }

        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // This runs on a thread-pool thread, and the model passed in is null when
                // ShowPopup is false.
                _processStatus = _workProcess.ExecuteRegisteredTasks(_waitModel);
            }
            catch (Exception exception)
            {
                _processStatus = ProcessStatus.Failed;
                // The exception is raised on the background thread, and the constructor's handler
                // sets _exception before completion runs.
                OnWorkerException(exception);
            }

        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // When an exception was recorded, no further event is raised; only the close
                // button is enabled.
                if (_exception == null)
                {
                    CompleteWorker(e);
                }
                else if (_waitBox != null)
                {
                    _waitBox.TurnCloseButton(true);
                }
            }
            catch (Exception exception)
            {
                // Exceptions thrown by completion handlers are sent to WorkerException instead of
                // escaping this callback.
                OnWorkerException(exception);
            }
        }

        private void RemovePopup()
        {
            if (_waitBox != null)
            {
                AppWindowHelper.RemovePopupControl(_waitBox.InstanceId);
            }
        }

    }
}
