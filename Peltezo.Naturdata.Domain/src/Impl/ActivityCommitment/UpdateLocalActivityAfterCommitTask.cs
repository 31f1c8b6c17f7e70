/*
 * Commitment task titled for updating local data after a commit; its execution writes only a
 * status and a message to its own execution result.
 */
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.Domain.Impl.ActivityCommitment
{
    public class UpdateLocalActivityAfterCommitTask : ActivityCommitmentTaskBase
    {
        public UpdateLocalActivityAfterCommitTask(ActivityStructure activityStructure, ILog log)
            : base(activityStructure, log)
        {
        }

        public override string Title
        {
            get { return "Updating local data after committing"; }
        }

        protected override void ExecuteTask()
        {
            ExecutionResult.Status = ProcessStatus.Succeeded;
            ExecutionResult.ErrorMessage = "Not actually succeeded";
        }
    }
}
