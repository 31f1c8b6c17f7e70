/*
 * Tests two steps in committing activities. CheckActivityCompletionTask shares a
 * CommitActivityContext with the initiating task, and it cancels the commit with an error when an
 * incomplete activity's status demands data. CommitActivitySummaryTask counts the activities that
 * failed while still reporting success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.Impl.ActivityCommitment;
using Peltezo.Naturdata.Domain.Metadata;
using Xunit;

namespace Peltezo.Naturdata.Tests.Domain
{
    public class CommitAndImportTests
    {
        /// <summary>
        /// Makes up a status for any id; only id 30 demands required data.
        /// </summary>
        private class Statuses : IStatusRepository
        {
            public List<StatusStructure> GetAll() { return new List<StatusStructure>(); }
            public StatusStructure GetBy(int id) { return new StatusStructure { Id = id, HasRequiredData = id == 30 }; }
            public void FetchDataFromServer() { }
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(CommitAndImportTests));

        [Fact]
        public void CompletionCheck_StopsTheCommitOfAnIncompleteActivityWhoseStatusDemandsData()
        {
            // No user is given, since only HasRequiredData is used here.
            var checker = new ActivityStatusChecker(null, new Statuses());
            var context = new CommitActivityContext();
            var incomplete = new ActivityStructure { StatusCode = 30, ProgramName = "Mose", JournalNumber = "J-1" };

            // The initiating task runs first on the same context that the check then reads and
            // cancels.
            var first = new InitiateCommittingActivityTask(incomplete, Log) { CommitActivityContext = context }.Execute();
            var check = new CheckActivityCompletionTask(incomplete, Log, checker) { CommitActivityContext = context };
            var result = check.Execute();

            Assert.Equal(ProcessStatus.Completed, first.Status);
            // The error message carries the journal number, so the failing activity can be told
            // apart from the rest.
            Assert.Equal(ProcessStatus.Error, result.Status);     // the value the scenario runners stop on
            Assert.True(context.Cancelled);
            Assert.Contains("J-1", result.ErrorMessage);
            // StopOnFailed is false, so the task itself does not halt the run.
            Assert.False(check.StopOnFailed);

            var draft = new ActivityStructure { StatusCode = 20 };
            // Status 20 demands no data, so even this empty activity passes.
            Assert.Equal(ProcessStatus.Succeeded, new CheckActivityCompletionTask(draft, Log, checker) { CommitActivityContext = new CommitActivityContext() }.Execute().Status);
        }

        [Fact]
        public void CommitSummary_CountsTheActivitiesThatDidNotGetThrough()
        {
            var a = new ActivityStructure { Id = Guid.NewGuid() };
            var b = new ActivityStructure { Id = Guid.NewGuid() };
            // a and b were sent and only a appears in the second set, so one activity counts as
            // failed.
            var summary = new CommitActivitySummaryTask(new[] { a, b }, new[] { a }, Log);

            // The summary step itself succeeds, and the failure shows only through HasFailedTask
            // and the message.
            Assert.Equal(ProcessStatus.Success, summary.Execute().Status);
            Assert.True(summary.HasFailedTask);
            Assert.Contains("1 indleveringer havde fejl", summary.ExecutionResult.ErrorMessage);
        }
    }
}
