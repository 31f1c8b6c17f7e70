/*
 * A commitment task that does no work beyond reporting success when it runs. Its title is built
 * from the activity structure's program name and journal number, and it carries a
 * CommitActivityContext that callers can set.
 */
using System.Globalization;
using log4net;

namespace Peltezo.Naturdata.Domain.Impl.ActivityCommitment
{
    public class InitiateCommittingActivityTask : ActivityCommitmentTaskBase
    {
        public InitiateCommittingActivityTask(ActivityStructure activityStructure, ILog log)
            : base(activityStructure, log)
        {
        }

        public override string Title
        {
            get
            {
                // InvariantCulture keeps the formatted title the same whatever the current thread
                // culture is.
                return string.Format(CultureInfo.InvariantCulture, "Aktivitet {0} – Journalnr: {1} indleveres", ActivityStructure.ProgramName,ActivityStructure.JournalNumber);
            }
        }

        protected override void ExecuteTask()
        {
            ExecutionResult.Status = ProcessStatus.Succeeded;
        }

        public CommitActivityContext CommitActivityContext { get; set; }
    }
}
