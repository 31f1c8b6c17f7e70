/*
 * Template for runnable tasks. Subclasses supply Title and ExecuteTask, and Execute wraps them
 * with status tracking, error logging and a completion callback. StopOnFailed, Id and ChildTasks
 * can be overridden; their defaults are true, Guid.Empty and an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace Peltezo.Naturdata.Domain.Tasks
{
    public abstract class TaskBase : ITask
    {
        /// <summary>
        /// Optional callback that receives this task after Execute finishes, whether it succeeded
        /// or failed.
        /// </summary>
        private readonly Action<object> _onTaskCompleted;

        protected TaskBase(ILog log, Action<object> onTaskCompleted)
        {
            Log = log;
            _onTaskCompleted = onTaskCompleted;
            // Created once and reused, so every Execute call updates the same object that the
            // property returns.
            ExecutionResult = new ExecutionResult();
        }

        protected ILog Log { get; private set; }

        public abstract string Title { get; }

        public virtual bool StopOnFailed
        {
            get { return true; }
        }

        public ExecutionResult ExecutionResult { get; protected set; }

        public virtual Guid Id
        {
            get { return Guid.Empty; }
        }

        public virtual IEnumerable<ITask> ChildTasks
        {
            get { return Enumerable.Empty<ITask>(); }
        }

        protected abstract void ExecuteTask();

        /// <summary>
        /// Runs the task; a task that sets no status itself has succeeded when it returns, and failed when it throws.
        /// </summary>
        public ExecutionResult Execute()
        {
            ExecutionResult.Status = ProcessStatus.Running;
            try
            {
                ExecuteTask();
                // Only Running is replaced, so a status that ExecuteTask set itself, such as
                // Failed, is kept.
                if (ExecutionResult.Status == ProcessStatus.Running)
                    ExecutionResult.Status = ProcessStatus.Succeeded;
            }
            catch (Exception e)
            {
                // Log may be null; the message and the Failed status are recorded either way.
                if (Log != null)
                    Log.Error(Title, e);
                ExecutionResult.ErrorMessage = e.Message;
                ExecutionResult.Status = ProcessStatus.Failed;
            }
            // Runs after both outcomes; an exception thrown by the callback is not caught here.
            if (_onTaskCompleted != null)
                _onTaskCompleted(this);
            return ExecutionResult;
        }
    }
}
