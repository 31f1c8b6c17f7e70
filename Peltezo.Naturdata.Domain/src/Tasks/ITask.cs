/*
 * Declares the task contract: identity, title, child tasks, execution returning a result, and the
 * stored result.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Tasks
{
    public interface ITask
    {
        string Title { get; }
        ExecutionResult Execute();
        bool StopOnFailed { get; }
        ExecutionResult ExecutionResult { get; }
        Guid Id { get; }
        IEnumerable<ITask> ChildTasks { get; }
    }
}
