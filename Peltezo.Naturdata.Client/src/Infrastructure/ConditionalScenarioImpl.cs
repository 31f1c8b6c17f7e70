/*
 * Runs a list of tasks in sequence and mirrors each task's progress into a wait dialog model. All
 * tasks are listed as running-task models up front. The dialog's stop flag is checked before each
 * task. Each task's result, or a Failed result built from its exception, is written to its model,
 * and a task marked StopOnFailed ends the run when it fails. An optional callback can add
 * follow-up tasks after each task finishes; they are appended to the task list and, on the UI
 * dispatcher, to the dialog, and then run in the same loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Tasks;
using Microsoft.Practices.Prism;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class ConditionalScenarioImpl : IScenario
    {
        private readonly List<ITask> _tasks;
        private string _title;

        /// <summary>
        /// Called with each finished task; the tasks it returns are appended and run later in this
        /// loop. It must not return null, because List.AddRange throws on null.
        /// </summary>
        public Func<ITask, List<ITask>> FindNextTaskWhenATaskFinishFunc;

        public ConditionalScenarioImpl(string title, IEnumerable<ITask> tasks)
        {
            if (tasks == null) throw new ArgumentNullException("tasks");

            _title = title;

            // Copied so that tasks appended during execution do not change the caller's
            // collection.
            _tasks = new List<ITask>(tasks);
        }

        public string Title
        {
            get { return _title; }
        }

        public ProcessStatus ExecuteRegisteredTasks(WaitDialogModel waitDialogModel)
        {
            if (string.IsNullOrWhiteSpace(_title))
            {
                _title = "Driftsstatus";
            }

            waitDialogModel.Title = this.Title;

            var tasks = this._tasks.Select(x => new RunningTaskModel
                {
                    Name = x.Title,
                    Result = x.ExecutionResult,
                    Id = x.Id,
                });
            waitDialogModel.ProcessModels = new System.Collections.ObjectModel.ObservableCollection<RunningTaskModel>(tasks);

            
            var numberOfTasks = this._tasks.Count;
            for (int i = 0; i < numberOfTasks; i++)
            {
                var task = this._tasks[i];
                // A model is matched by title, and also by Id unless the task's Id is Guid.Empty.
                // With an empty Id, two tasks that share a title both map to the first model with
                // that title.
                var model = waitDialogModel.ProcessModels
                                .First(x => x.Name == task.Title
                                            && 
                                                (task.Id == Guid.Empty 
                                                || task.Id == x.Id));

                // Cancellation is checked only between tasks; a task that is running is not
                // interrupted.
                if (waitDialogModel.IsStopping)
                {
                    model.Result = new ExecutionResult { Status = ProcessStatus.Cancelled };
                    return ProcessStatus.Cancelled;
                }

                model.Result = new ExecutionResult { Status = ProcessStatus.Running };

                var result = default(ExecutionResult);
                try
                {
                    result = task.Execute();
                }
                catch (Exception ex)
                {
                    result = new ExecutionResult {Status = ProcessStatus.Failed, ErrorMessage = ex.ToString()};
                }

                model.Result = result;

                if (task.StopOnFailed && result.Status == ProcessStatus.Failed)
                {
                    waitDialogModel.Status = ProcessStatus.Failed;
                    return ProcessStatus.Failed;
                }

                if (FindNextTaskWhenATaskFinishFunc != null)
                {
                    var newTasks = FindNextTaskWhenATaskFinishFunc(task);
                    _tasks.AddRange(newTasks);

                    Application.Current.Dispatcher.Invoke(new Action(
                                          () =>
                                          waitDialogModel.ProcessModels.AddRange(
                                              newTasks.Select(x => new RunningTaskModel {Name = x.Title, Result = x.ExecutionResult, Id = x.Id, }))));

                    // Recomputing the bound lets the loop reach the tasks appended above.
                    numberOfTasks = _tasks.Count;
                }

            }

            waitDialogModel.Status = ProcessStatus.Succeeded;
            return ProcessStatus.Succeeded;
        }
    }
}
