/*
 * Runs a fixed sequence of tasks one after another and mirrors their progress in a wait dialog
 * model. Before each task it checks the API token and renews it on the UI thread if it has
 * expired. It then honours the dialog's stop flag, runs the task, and shows the result on the
 * matching row; a thrown exception becomes a failure result. The run ends Completed, Aborted on a
 * stop request, or Failed when a task marked StopOnFailed fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Tasks;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class ManyServiceCallsScenarioImpl : IScenario
    {
        private readonly IEnumerable<ITask> _tasks;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private string _title;

        public ManyServiceCallsScenarioImpl(
            string title, 
            IRequestSecurityToken requestSecurityToken,
            IEnumerable<ITask> tasks)
            {
                if (tasks == null) { throw new ArgumentNullException("tasks"); }
                if (requestSecurityToken == null) { throw new ArgumentNullException("requestSecurityToken"); }

                _requestSecurityToken = requestSecurityToken;

                _title = title;
                _tasks = tasks;
        }

        public string Title { get { return _title; } }

        public ProcessStatus ExecuteRegisteredTasks(WaitDialogModel waitDialogModel)
        {
            // An empty or whitespace title falls back to a fixed default, which is stored so that
            // Title returns it from then on.
            if (string.IsNullOrWhiteSpace(_title))
            {
                _title = "Driftsstatus";
            }

            waitDialogModel.Title = Title;
            // The dialog rows are built from each task's title, ID and current result. The
            // ObservableCollection constructor enumerates this lazy query once.
            var models = _tasks
                .Select(x => new RunningTaskModel()
                {
                    Name = x.Title, 
                    Result = x.ExecutionResult,
                    Id = x.Id,
                });
            waitDialogModel.ProcessModels = new System.Collections.ObjectModel.ObservableCollection<RunningTaskModel>(models);
            var executedIds = new List<Guid>();

            foreach (var task in _tasks)
            {
                if (!ApiTokenProvider.IsValid())
                {
                    Logger.Current.Debug("SecurityToken expired.");

                    // Invoke blocks this thread until RequestToken has returned on the UI
                    // dispatcher; the completion callback does nothing.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            _requestSecurityToken.RequestToken(() => { });
                        }
                    ));
                    
                    Logger.Current.Debug("Request new token done. Continue ...");
                }

                // A row matches by title and, unless the task's ID is empty, also by ID. A task
                // with no matching row makes First throw.
                var runningTask = waitDialogModel.ProcessModels.First(x => x.Name == task.Title && (task.Id == Guid.Empty || task.Id == x.Id));
                if (waitDialogModel.IsStopping)
                {
                    runningTask.Result = new ExecutionResult()
                    {
                        Status = ProcessStatus.Aborted
                    };
                    return ProcessStatus.Aborted;
                }

                runningTask.Result = new ExecutionResult()
                {
                    Status = ProcessStatus.Running
                };

                ExecutionResult result = null;
                try
                {
                    result = task.Execute();
                }
                catch (Exception ex)
                {
                    result = new ExecutionResult()
                    {
                        Status = ProcessStatus.Failed,
                        ErrorMessage = ex.ToString()
                    };
                }

                runningTask.Result = result;
                if (task.StopOnFailed && result.Status == ProcessStatus.Failed)
                {
                    waitDialogModel.Status = ProcessStatus.Failed;
                    return ProcessStatus.Failed;
                }

                executedIds.Add(task.Id);
            }

            waitDialogModel.Status = ProcessStatus.Completed;
            return ProcessStatus.Completed;
        }
    }
}
