/*
 * Runs a list of tasks in order on the calling thread and mirrors their progress in a wait
 * dialog's list of RunningTaskModel entries. Each task's result is copied to its model. A stop
 * request, or an error from a task marked StopOnFailed, ends the run early. Child tasks returned
 * by a task are spliced in right after it, both in the pending list and, through the main thread
 * dispatcher, in the dialog's collection, so later passes of the loop run them in turn. The dialog
 * model is optional; when it is null the run just returns a status.
 */
namespace Peltezo.Naturdata.Client.Infrastructure {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Threading;
    using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
    using Peltezo.Naturdata.Client.Models;
    using Peltezo.Naturdata.Domain;
    using Peltezo.Naturdata.Domain.Tasks;
    using Peltezo.Naturdata.NaturDbService13Proxy;

    public class MultiStepsTaskScenario : IScenario {
        private readonly List<ITask> _tasks;

        private string _title;

        private readonly Dispatcher _mainThreadDispatcher;

        public MultiStepsTaskScenario(string title, IEnumerable<ITask> tasks, Dispatcher mainThreadDispatcher) {
            if (tasks == null) {
                throw new ArgumentNullException("tasks");
            }
            if (mainThreadDispatcher == null) {
                throw new ArgumentNullException("mainThreadDispatcher");
            }

            _title = title;
            _mainThreadDispatcher = mainThreadDispatcher;
            // The tasks are copied, so later changes to the caller's sequence do not affect this
            // scenario.
            _tasks = tasks.ToList();
        }

        #region Implementation of IScenario

        public string Title {
            get {
                return _title;
            }
        }

        public ProcessStatus ExecuteRegisteredTasks(WaitDialogModel waitDialogModel) {
            if (string.IsNullOrWhiteSpace(_title)) {
                _title = "Driftsstatus";
            }

            var childPendingTasks = new List<ITask>(_tasks);

            // Select is lazy: the models are built, and OnProgress is hooked to each model's
            // UpdateName, only when the ObservableCollection below enumerates them.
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

            var processTaskModels = new ObservableCollection<RunningTaskModel>(runningTaskModels);
            if (waitDialogModel != null) {
                waitDialogModel.Title = Title;
                waitDialogModel.ProcessModels = processTaskModels;
            }

            ITask previousTask = null;
            // Count is read on every pass, so child tasks inserted during the loop are reached.
            for (int i = 0; i < childPendingTasks.Count(); i++) {
                ITask task = childPendingTasks[i];

                // A model is matched by title and, when the task has a non-empty Id, by Id too;
                // two tasks with the same title and empty Ids both map to the first such model.
                var tm = processTaskModels.First(x => x.Name == task.Title && (task.Id == Guid.Empty || task.Id == x.Id));

                // A pending stop is honoured before a task starts, except when the previous task
                // was an ActivityCommitTask.
                if (waitDialogModel != null && waitDialogModel.IsStopping && !(previousTask is ActivityCommitTask)) {
                    tm.Result = new ExecutionResult {
                        Status = ProcessStatus.Stopped
                    };
                    return ProcessStatus.Stopped;
                }

                previousTask = task;

                task.ExecutionResult.PropertyChanged += (sender, e) => tm.NotifyResultChanged();
                tm.Result = task.ExecutionResult;
                task.ExecutionResult.Status = ProcessStatus.InProgress;

                ExecutionResult executionResult;
                try {
                    executionResult = task.Execute();
                } catch (Exception ex) {
                    executionResult = new ExecutionResult {
                        Status = ProcessStatus.Error,
                        ErrorMessage = ex.ToString()
                    };
                }
                // The returned result replaces the one wired to the model; an exception becomes an
                // Error result holding the exception text.
                tm.Result = executionResult;

                if (waitDialogModel != null && waitDialogModel.IsStopping) {
                    tm.Result = new ExecutionResult {
                        Status = ProcessStatus.Stopped
                    };
                    return ProcessStatus.Stopped;
                }

                if (task.StopOnFailed && executionResult.Status == ProcessStatus.Error) {
                    if (waitDialogModel != null) {
                        waitDialogModel.Status = ProcessStatus.Error;
                    }
                    return ProcessStatus.Error;
                }

                if (task.ChildTasks != null && task.ChildTasks.Any()) {
                    childPendingTasks.InsertRange(i + 1, task.ChildTasks);

                    int temp = i;
                    // Invoke waits until the insert has run on the dispatcher thread. With i = 2
                    // and two children, the children land at positions 3 and 4 in both lists,
                    // which keeps task and model indexes aligned.
                    _mainThreadDispatcher.Invoke((Action)(() => {
                        for (int j = 0; j < task.ChildTasks.Count(); j++) {
                            var t = task.ChildTasks.ElementAt(j);
                            var trm = new RunningTaskModel {
                                Name = t.Title,
                                Result = t.ExecutionResult,
                                Id = t.Id
                            };
                            if (t is WSTaskBase) {
                                (t as WSTaskBase).OnProgress = trm.UpdateName;
                            }
                            processTaskModels.Insert(temp + j + 1, trm);
                        }
                    }));
                }
            }

            if (waitDialogModel != null) {
                waitDialogModel.Status = ProcessStatus.Completed;
            }
            return ProcessStatus.Completed;
        }
        #endregion
    }
}
