/*
 * Process states with many aliases over five base values: None 0, Running 1, Succeeded 2, Failed
 * 3, Stopped 4.
 */
namespace Peltezo.Naturdata.Domain
{
    public enum ProcessStatus
    {
        None,
        Running,
        Succeeded,
        Failed,
        Stopped,
        /// <summary>
        /// NotStarted, Waiting and NotCompleted all equal None, so they cannot be distinguished
        /// from it once stored.
        /// </summary>
        NotStarted = None,
        Waiting = None,
        NotCompleted = None,
        InProgress = Running,
        Processing = Running,
        Completed = Succeeded,
        Success = Succeeded,
        Done = Succeeded,
        Finished = Succeeded,
        Error = Failed,
        Fault = Failed,
        HasError = Failed,
        Aborted = Stopped,
        Cancelled = Stopped,
        /// <summary>
        /// Not an alias: an implicit value is one more than the previous member, which is Cancelled
        /// = Stopped (4), so SuccessWithWarning is 5.
        /// </summary>
        SuccessWithWarning
    }
}
