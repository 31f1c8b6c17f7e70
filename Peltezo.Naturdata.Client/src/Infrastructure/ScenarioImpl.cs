/*
 * Runs a fixed sequence of tasks in order and reports each one's progress in a wait dialog. It
 * stops early on a stop request or on an error from a task marked StopOnFailed. Unlike the
 * multi-step scenario, it does not run child tasks. It also needs a non-null dialog model, which
 * it dereferences throughout.
 */
namespace Peltezo.Naturdata.Client.Infrastructure {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
    using Peltezo.Naturdata.Client.Models;
    using Peltezo.Naturdata.Domain;
    using Peltezo.Naturdata.Domain.Tasks;

    public class ScenarioImpl : IScenario {
        private readonly IEnumerable<ITask> _tasks;

        private string _title;

        public ScenarioImpl(string title, params ITask[] tasks) : this(title, (IEnumerable<ITask>)tasks) {
        }

        public ScenarioImpl(string title, IEnumerable<ITask> tasks) {
            if (tasks == null) {
                throw new ArgumentNullException("tasks");
            }
            _title = title;
            // The sequence is kept as given, not copied, and is enumerated twice: once to build
            // the dialog models and once to run the tasks.
            _tasks = tasks;
        }

        public string Title {
            get {
                return _title;
            }
        }

        #region Implementation of IScenario
        public ProcessStatus ExecuteRegisteredTasks(WaitDialogModel waitDialogModel) {
            if (string.IsNullOrWhiteSpace(_title)) {
                _title = "Driftsstatus";
            }

            waitDialogModel.Title = Title;

            var runningTaskModels = _tasks.Select(x => {
                var tm = new RunningTaskModel {
                    Name = x.Title,
                    Result = x.ExecutionResult,
                    Id = x.Id
                };
                if (x is WSTaskBase) {
                    (x as WSTaskBase).OnProgress = tm.UpdateName;
                }
                return tm;
            });

            waitDialogModel.ProcessModels = new ObservableCollection<RunningTaskModel>(runningTaskModels);


            foreach (ITask task in _tasks) {
                // Matched by title, and by Id when the task's Id is not empty; First throws if no
                // model matches.
                RunningTaskModel tm = waitDialogModel.ProcessModels.First(x => x.Name == task.Title && (task.Id == Guid.Empty || task.Id == x.Id));

                // A stop request is only checked before a task starts, so a running task finishes
                // before the scenario returns Stopped.
                if (waitDialogModel.IsStopping) {
                    tm.Result = new ExecutionResult {
                        Status = ProcessStatus.Stopped
                    };
                    return ProcessStatus.Stopped;
                }

                // A fresh InProgress result is shown instead of the task's own ExecutionResult, so
                // the model is not tied to that object while Execute runs.
                tm.Result = new ExecutionResult {
                    Status = ProcessStatus.InProgress
                };

                ExecutionResult executionResult;
                try {
                    // An exception becomes an Error result carrying the exception text; it ends
                    // the run only when StopOnFailed is set.
                    executionResult = task.Execute();
                }
                catch (Exception ex) {
                    executionResult = new ExecutionResult {
                        Status = ProcessStatus.Error,
                        ErrorMessage = ex.ToString()
                    };
                }
                tm.Result = executionResult;

                if (task.StopOnFailed && executionResult.Status == ProcessStatus.Error) {
                    waitDialogModel.Status = ProcessStatus.Error;
                    return ProcessStatus.Error;
                }
            }
            waitDialogModel.Status = ProcessStatus.Completed;
            return ProcessStatus.Completed;
        }
        #endregion
    }
}
