using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.Impl.ActivityCommitment;
using Peltezo.Naturdata.Domain.Metadata;
using Xunit;

namespace Peltezo.Naturdata.Tests.Domain
{
    public class CommitAndImportTests
    {
        private class Statuses : IStatusRepository
        {
            public List<StatusStructure> GetAll() { return new List<StatusStructure>(); }
            public StatusStructure GetBy(int id) { return new StatusStructure { Id = id, HasRequiredData = id == 30 }; }
            public void FetchDataFromServer() { }
        }

        private class RecordingSender : ICommandSender
        {
            public readonly List<CommandBase> Sent = new List<CommandBase>();
            public void SendBatch(params CommandBase[] commands) { Sent.AddRange(commands); }
            public void Send<T>(T command) where T : CommandBase { Sent.Add(command); }
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(CommitAndImportTests));

        [Fact]
        public void CompletionCheck_StopsTheCommitOfAnIncompleteActivityWhoseStatusDemandsData()
        {
            var checker = new ActivityStatusChecker(null, new Statuses());
            var context = new CommitActivityContext();
            var incomplete = new ActivityStructure { StatusCode = 30, ProgramName = "Mose", JournalNumber = "J-1" };

            var first = new InitiateCommittingActivityTask(incomplete, Log) { CommitActivityContext = context }.Execute();
            var check = new CheckActivityCompletionTask(incomplete, Log, checker) { CommitActivityContext = context };
            var result = check.Execute();

            Assert.Equal(ProcessStatus.Completed, first.Status);
            Assert.Equal(ProcessStatus.Error, result.Status);     // the value the scenario runners stop on
            Assert.True(context.Cancelled);
            Assert.Contains("J-1", result.ErrorMessage);
            Assert.False(check.StopOnFailed);

            var draft = new ActivityStructure { StatusCode = 20 };
            Assert.Equal(ProcessStatus.Succeeded, new CheckActivityCompletionTask(draft, Log, checker) { CommitActivityContext = new CommitActivityContext() }.Execute().Status);
        }

        [Fact]
        public void CommitSummary_CountsTheActivitiesThatDidNotGetThrough()
        {
            var a = new ActivityStructure { Id = Guid.NewGuid() };
            var b = new ActivityStructure { Id = Guid.NewGuid() };
            var summary = new CommitActivitySummaryTask(new[] { a, b }, new[] { a }, Log);

            Assert.Equal(ProcessStatus.Success, summary.Execute().Status);
            Assert.True(summary.HasFailedTask);
            Assert.Contains("1 indleveringer havde fejl", summary.ExecutionResult.ErrorMessage);
        }

        [Fact]
        public void NatFile_ExportedActivities_ReimportAsTheSameAggregates()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nat");
            try
            {
                var structure = ActivityWorld.NewActivity(5, 3);
                structure.Identifier = 4711;
                structure.SubActivityStructures[0].NumRegStructures.Add(new NumRegStructure { RegDefinitionIdentifier = ActivityWorld.NumDef, Value = 12 });
                structure.SubActivityStructures[0].Species16PointsRegStructures.Add(new Species16PointsRegStructure(
                    new SpeciesRegStructure { RegDefinitionIdentifier = ActivityWorld.PinDef, SpeciesIdentifier = 44 },
                    Enumerable.Range(1, 16).Select(p => new RegPoint { Point = p, IsSelected = p < 3 }).ToList()));
                structure.DocumentStructures.Add(new DocumentStructure { TitleName = "foto" });
                var sender = new RecordingSender();
                var service = new ImportExportActivityService(sender);

                service.ExportActivities(new[] { structure }, file);
                var read = service.GetImportingActivities(file).Single();
                Assert.Empty(read.DocumentStructures);
                Assert.Equal(structure.Location.ShapeWkt, read.Location.ShapeWkt);
                Assert.Equal(2, read.SubActivityStructures[0].Species16PointsRegStructures[0].AllPoints.Count(p => p.IsSelected));

                service.ImportActivities(file);
                Assert.Equal(new[] { 4711 }, ((DeleteActivityByServerIdsCommand)sender.Sent[0]).ServerIds);
                var create = (CreateActivityCommand)sender.Sent[1];
                Assert.True(create.FromImport);

                var world = new ActivityWorld();
                world.Vbv.Add(new VisibleByValueStructure { VBVID = 3, RegDefinitionId = ActivityWorld.CodeDef, Kriterie = "5", Visible = true });
                var activity = world.Save(create.ActivityStructure, true);
                Assert.Equal(4711, activity.Identifier);
                Assert.Equal(12, activity.SubActivities.Single().NumRegs.Single().Value);
                Assert.Equal(LocalActivityStatus.Committed, activity.LocalStatus(world.Vbv));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
