/*
 * Final summary task that reports how many activities were committed and how many were not, and
 * exposes HasFailedTask for the caller.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.Domain.Impl.ActivityCommitment
{
    public class CommitActivitySummaryTask : TaskBase
    {
        private readonly IEnumerable<ActivityStructure> _activityStructures;
        private readonly IEnumerable<ActivityStructure> _committedActivities;

        public CommitActivitySummaryTask(IEnumerable<ActivityStructure> activityStructures, IEnumerable<ActivityStructure> committedActivities, ILog log)
            : base(log, null)
        {
            if (activityStructures == null)
            {
                throw new System.ArgumentNullException("activityStructures");
            }
            if (committedActivities == null)
            {
                throw new System.ArgumentNullException("committedActivities");
            }
            _activityStructures = activityStructures;
            _committedActivities = committedActivities;
        }

        public override string Title
        {
            get { return "Oversigt over indleveringer";  }
        }

        protected override void ExecuteTask()
        {
            // An activity counts as failed when no committed entry has its Id; matching is by Id,
            // so the two sequences need not share objects. Example: 5 submitted and 3 committed
            // with matching ids report 3 successes and 2 failures.
            var failedTasks = _activityStructures.Where(a1 => _committedActivities.All(a2 => a2.Id != a1.Id));
            ExecutionResult.AddNewSubResult(_committedActivities.Count().ToString() + " indleveringer var succesfulde");
            var failedCount = failedTasks.Count();
            // False until ExecuteTask has run.
            HasFailedTask = failedCount > 0;
            ExecutionResult.AddNewSubResult(failedCount.ToString() + " indleveringer havde fejl");
        }

        public bool HasFailedTask { get; private set; }
    }
}
