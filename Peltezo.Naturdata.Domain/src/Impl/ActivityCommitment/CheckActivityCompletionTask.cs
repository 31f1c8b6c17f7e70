/*
 * Commitment task that checks an activity structure through an ActivityStatusChecker before it is
 * handed in. It shares a CommitActivityContext with other steps. If Cancelled is already set, it
 * only records a note. On failure it sets Cancelled itself.
 */
using System;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Tasks;

namespace Peltezo.Naturdata.Domain.Impl.ActivityCommitment
{
    public class CheckActivityCompletionTask : ActivityCommitmentTaskBase
    {
        private readonly ActivityStatusChecker _statusChecker;

        public CheckActivityCompletionTask(ActivityStructure activityStructure, log4net.ILog log, ActivityStatusChecker statusChecker) : base(activityStructure, log)
        {
            _statusChecker = statusChecker;
        }

        public override string Title
        {
            get { return "Tjekker at alle nødvendige data findes"; }
        }

        protected override void ExecuteTask()
        {
            // CommitActivityContext must be assigned before execution, since it is read without a
            // null check.
            if (CommitActivityContext.Cancelled)
            {
                ExecutionResult.AddNewSubResult("Dette trin ignoreres grundet en fejl i et todligere trin.");
                return;
            }

            if (!ActivityStructure.CompletionIndicator) if (_statusChecker.HasRequiredData(ActivityStructure))
                {
                    // Failure marks the result Failed and cancels the shared context. The message
                    // is built from the program name and journal number.
                    ExecutionResult.Status = ProcessStatus.Failed;
                    CommitActivityContext.Cancelled = true;
                    ExecutionResult.ErrorMessage = String.Format("Aktivitet {0} – Journalnr: {1} - Du kan ikke indlevere data med denne status når der mangler påkrævede informationer",ActivityStructure.ProgramName,ActivityStructure.JournalNumber);
                    return;
                }

            ExecutionResult.Status = ProcessStatus.Succeeded;
            ExecutionResult.AddNewSubResult("Alle nødvendige data eksisterer for aktiviteten");
        }

        public override bool StopOnFailed
        {
            get { return false; }
        }

        public CommitActivityContext CommitActivityContext { get; set; }
    }
}
