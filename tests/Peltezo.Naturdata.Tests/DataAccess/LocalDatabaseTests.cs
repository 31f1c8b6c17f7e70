/*
 * Exercises the local database end to end. Each test opens its own LocalDatabase, sends commands
 * through the bus and checks the result through read-model facades, repositories and raw row
 * counts. FullActivity builds an activity with every kind of registration on its first
 * sub-activity, plus a second sub-activity, an inventor, a child activity and a location main
 * area, so one create touches many tables. The tests cover the create, change and delete cycle
 * with documents and child activities, batch atomicity, receipts and commit history, and the
 * message store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.Kernel;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.Tests.Domain;
using Xunit;

namespace Peltezo.Naturdata.Tests.DataAccess
{
    /// <summary>
    /// The local activity database (008) as the client uses it: commands through the bus, reads through the read models.
    /// </summary>
    public class LocalDatabaseTests
    {
        private static ActivityStructure FullActivity(int serverId)
        {
            // As the first test's reads show, the base activity from NewActivity(5) has a location
            // named Mose, a first sub-activity named Delområde 1 and one code registration with
            // code 5.
            var structure = ActivityWorld.NewActivity(5);
            // serverId becomes the Identifier, which is what GetById(int) and Exists look up.
            structure.Identifier = serverId;
            structure.Location.MainAreas.Add(new LocationMainAreaStructure { MainAreaId = 9, Name = "Skov", UsageType = 1 });
            var sub = structure.SubActivityStructures[0];
            sub.Location = new LocationStructure { ID = Guid.NewGuid(), Name = "Vandhul 2", ShapeWkt = "POINT (500010 6200010)", SRId = 25832 };
            sub.NumRegStructures.Add(new NumRegStructure { RegDefinitionIdentifier = ActivityWorld.NumDef, Value = 12 });
            sub.TextRegStructures.Add(new TextRegStructure { RegDefinitionIdentifier = ActivityWorld.TextDef, ValueText = "klart vand" });
            sub.NatTypeRegStructures.Add(new NatTypRegStructure { RegDefinitionIdentifier = ActivityWorld.NatDef, NaturTypeIdentifier = 3130, HabitatsPercentageOfCover = 40 });
            sub.SpeciesRegStructures.Add(new SpeciesRegStructure { RegDefinitionIdentifier = ActivityWorld.SpeciesDef, SpeciesIdentifier = 77, FrequencyCode = 2 });
            // Sixteen points numbered 1 to 16; only points 1, 2 and 3 are selected because of p <
            // 4.
            sub.Species16PointsRegStructures.Add(new Species16PointsRegStructure(new SpeciesRegStructure { RegDefinitionIdentifier = ActivityWorld.PinDef, SpeciesIdentifier = 44 },
                Enumerable.Range(1, 16).Select(p => new RegPoint { Point = p, IsSelected = p < 4 }).ToList()));
            // Order 1 places it after the base sub-activity, which the order of the names read
            // back confirms.
            structure.SubActivityStructures.Add(new SubActivityStructure { SubActivityDefinitionIdentifier = ActivityWorld.SubDef, Name = "Delområde 2", Order = 1 });
            structure.InventorStructures.Add(new InventorStructure { Identifier = 7, FirstName = "Karen", DisplayName = "KT" });
            // Its ActivityId 901 is what IChildActivityReadModelFacade.GetById finds later.
            structure.ChildActivityStructures.Add(new ChildActivityStructure { ActivityId = 901, ProgramId = 101, StatusId = 20, StartDateTime = new DateTime(2026, 6, 1), StedNavn = "Sø" });
            return structure;
        }

        [Fact]
        public void Activity_CreatedChangedAndDeletedThroughTheBus_IsReadBackFromTheFile()
        {
            using (var db = new LocalDatabase())
            {
                var bus = db.Resolve<ICommandSender>();
                var activities = db.Resolve<IActivityReadModelFacade>();
                var id = Guid.NewGuid();
                bus.Send(new CreateActivityCommand(id, FullActivity(4711)));

                var read = activities.GetById(id);
                Assert.Equal(4711, read.Identifier);
                Assert.Equal("Mose", read.Location.Name);
                Assert.Equal(9, read.Location.MainAreas.Single().MainAreaId);
                Assert.Equal(new[] { "Delområde 1", "Delområde 2" }, read.SubActivityStructures.Select(s => s.Name));
                var sub = read.SubActivityStructures[0];
                Assert.Equal("Vandhul 2", sub.Location.Name);
                Assert.Equal(5, sub.CodeRegStructures.Single().CodeIdentifier);
                Assert.Equal(12, sub.NumRegStructures.Single().Value);
                Assert.Equal("klart vand", sub.TextRegStructures.Single().ValueText);
                Assert.Equal(40, sub.NatTypeRegStructures.Single().HabitatsPercentageOfCover);
                Assert.Equal(2, sub.SpeciesRegStructures.Single().FrequencyCode);
                Assert.Equal(new[] { 1, 2, 3 }, sub.Species16PointsRegStructures.Single().AllPoints.Where(p => p.IsSelected).Select(p => p.Point));
                Assert.Equal("KT", read.InventorStructures.Single().DisplayName);
                // GetById also takes the identifier; both lookups return the same activity.
                Assert.Equal(read.Id, activities.GetById(4711).Id);
                // Only 4711 is stored here, so Exists is true when any one of the listed
                // identifiers exists.
                Assert.True(activities.Exists(new[] { 1, 4711 }));
                Assert.Equal("Sø", db.Resolve<IChildActivityReadModelFacade>().GetById(901).StedNavn);
                // Name search ignores case: "mose" finds the location named Mose.
                Assert.Equal(4711, db.Resolve<ILocationReadModelFacade>().SearchByName("mose", 5).Single().ActivityId);

                // The change replaces the inventor list, so only inventor 8 remains afterwards.
                bus.Send(new ChangeActivityCoreDataCommand(id, new DateTime(2026, 5, 2), new DateTime(2026, 5, 3), "J-17", new[] { new InventorStructure { Identifier = 8, DisplayName = "OH" } }, 3, "noter"));
                // The sub-activity read earlier is edited and sent whole. Clearing its text list
                // removes the text row from the file, as the count below shows.
                sub.NumRegStructures[0].Value = 20;
                sub.TextRegStructures.Clear();
                bus.Send(new ChangeSubActivityRegsCommand(id, sub));
                read = activities.GetById(id);
                Assert.Equal("J-17", read.JournalNumber);
                Assert.Equal(new DateTime(2026, 5, 3), read.EndDateTime);
                Assert.Equal(new[] { 8 }, read.InventorStructures.Select(i => i.Identifier));
                Assert.Equal(20, read.SubActivityStructures[0].NumRegStructures.Single().Value);
                Assert.Empty(read.SubActivityStructures[0].TextRegStructures);
                Assert.Equal(0, db.Count("TekstRegStruktur"));
                // Keyword search matches the journal number regardless of case, while "Hede"
                // matches nothing.
                var item = activities.SearchCore(new SearchActivityOnViewCriterion { ActivityState = ActivityState.All, Keyword = "j-17" }).Single();
                Assert.Equal(new[] { 8 }, item.InventorIds);
                Assert.Equal(new[] { 9 }, item.MainAreaIds);
                Assert.Empty(activities.SearchCore(new SearchActivityOnViewCriterion { ActivityState = ActivityState.All, Keyword = "Hede" }));

                var documentId = Guid.NewGuid();
                // The document is tied to both identifier 4711 and the local id, and the document
                // facade finds it by 4711.
                bus.Send(new DocumentCreateCommand(documentId, new DocumentStructure { TitleName = "foto", FileTypeName = "jpg", ActivityId = 4711, LocalActivityId = id,
                                                                                       LocationStructure = new LocationStructure { ID = Guid.NewGuid(), Name = "Fotopunkt" } }));
                Assert.Equal("Fotopunkt", db.Resolve<IDocumentReadModelFacade>().GetByActivityId(4711).Single().LocationStructure.Name);
                // An empty criterion lists the single activity, which now counts one document.
                Assert.Equal(1, activities.SearchCore(new SearchActivityOnViewCriterion()).Single().NumberOfDocuments);
                bus.Send(new DocumentDeleteCommand(documentId));
                Assert.Empty(activities.GetById(id).DocumentStructures);

                // The child activity is deleted by its own Id, not by its ActivityId 901.
                bus.Send(new DeleteNotFullActivityCommand(read.ChildActivityStructures.Single().Id));
                Assert.Empty(activities.GetChildActivities(new[] { id }));
                bus.Send(new DeleteActivityCommand(id));
                Assert.Null(activities.GetById(id));
                // Deleting the activity also removes its sub-activities, registrations and
                // inventors, so the summed count over those tables is zero.
                Assert.Equal(0, db.Count("DelAktivitetStruktur") + db.Count("KodeRegStruktur") + db.Count("NumRegStruktur") + db.Count("ArtReg16PointsStruktur") + db.Count("InventoerStruktur"));
            }
        }

        [Fact]
        public void Batch_IsSavedOnceAtItsEnd_AndNotAtAllWhenACommandFails()
        {
            using (var db = new LocalDatabase())
            {
                var bus = db.Resolve<ICommandSender>();
                var id = Guid.NewGuid();
                // Create and status change run in one batch, and the status change finds the
                // activity created earlier in the same batch.
                bus.SendBatch(new CreateActivityCommand(id, ActivityWorld.NewActivity(5)), new ChangeActivityStatusCodeCommand(id, 30, true));
                Assert.Equal(30, db.Resolve<IActivityReadModelFacade>().GetById(id).StatusCode);

                // The second command names an unknown activity and throws. The delete earlier in
                // that batch must not be saved, so one activity row remains.
                Assert.ThrowsAny<Exception>(() => bus.SendBatch(new DeleteActivityCommand(id), new ChangeActivityStatusCodeCommand(Guid.NewGuid(), 40, null)));
                Assert.Equal(1, db.Count("AktivitetStruktur"));
            }
        }

        [Fact]
        public void ReceiptsAndCommitHistory_AreStoredAndMarkTheLastFailedCommit()
        {
            using (var db = new LocalDatabase())
            {
                var bus = db.Resolve<ICommandSender>();
                var activities = db.Resolve<IActivityReadModelFacade>();
                var id = Guid.NewGuid();
                bus.Send(new CreateActivityCommand(id, ActivityWorld.NewActivity(5)));
                var structure = activities.GetById(id);
                // Identifier 4712 is set before the receipts are recorded, and the receipt is then
                // found under 4712 together with the local id.
                structure.Identifier = 4712;
                bus.Send(new RecordCommitActivityReceiptsCommand(Guid.NewGuid(), structure, new[] { new ReceiptStructure { ResultCode = 300, ResultReason = "BSACS", ResultDetail = "beregnet" } }));
                // Repositories live in a child container, so a child is resolved for the read and
                // disposed after it.
                using (var child = db.Resolve<IChildContainer>())
                {
                    var receipt = child.Resolve<IRepository<Receipt>>().GetById(4712);
                    Assert.Equal(id, receipt.LocalActivityId);
                    Assert.Equal(300, receipt.ResultCode);
                }

                var history = db.Resolve<IActivityCommitHistoryRepository>();
                var reader = db.Resolve<IActivityCommitHistoryReadRepository>();
                history.Save(new ActivityCommitHistory { ActivityLocalId = id, ActivityId = 4712, CommittedAt = new DateTime(2026, 6, 1), ErrorMessage = "Timeout" });
                // An entry with an error message sets LastCommitError, and the newer entry without
                // one clears it again.
                Assert.True(activities.SearchCore(new SearchActivityOnViewCriterion()).Single().LastCommitError);
                history.Save(new ActivityCommitHistory { ActivityLocalId = id, ActivityId = 4712, CommittedAt = new DateTime(2026, 6, 2) });
                Assert.False(activities.SearchCore(new SearchActivityOnViewCriterion()).Single().LastCommitError);
                Assert.Equal(new[] { "Timeout", null }, reader.GetFor(id).OrderBy(h => h.CommittedAt).Select(h => h.ErrorMessage));
                // Unlike LastCommitError, CheckErrorFor still returns the id after the later
                // success, so it reports any error in the history; the random id has no history
                // and is left out.
                Assert.Equal(new[] { id }, reader.CheckErrorFor(new List<Guid> { id, Guid.NewGuid() }));
            }
        }

        [Fact]
        public void Messages_AreAddedUpdatedByDateCountedAndMarkedRead()
        {
            using (var db = new LocalDatabase())
            {
                var messages = db.Resolve<IMessageRepository>();
                var first = new Message { Id = 1, Subject = "Nyt", Content = "Ny version", UpdatedDate = new DateTime(2026, 1, 1) };
                messages.AddOrUpdateByUpdatedDate(first);
                messages.AddOrUpdateByUpdatedDate(new Message { Id = 2, Subject = "Drift", Content = "Nedetid", UpdatedDate = new DateTime(2026, 1, 1) });
                // Both messages are new, so both count as unread.
                Assert.Equal(2, messages.UnreadCount);

                messages.MarkAsRead(1);
                messages.SaveChange();
                // A freshly resolved repository, which is transient, sees the read flag, showing
                // that SaveChange wrote it to the file.
                Assert.Equal(1, db.Resolve<IMessageRepository>().UnreadCount);
                // Adding again with the same UpdatedDate leaves the stored message, read flag
                // included, as it was.
                messages.AddOrUpdateByUpdatedDate(first);
                Assert.True(messages.GetBy(1).Read);
                // A newer UpdatedDate replaces the content and clears Read, so the unread count is
                // back to 2.
                messages.AddOrUpdateByUpdatedDate(new Message { Id = 1, Subject = "Nyt", Content = "Rettet", UpdatedDate = new DateTime(2026, 2, 1) });
                Assert.Equal("Rettet", messages.GetBy(1).Content);
                Assert.Equal(2, messages.UnreadCount);

                // Remove takes the entity returned by Find, and a fresh repository then lists only
                // message 1.
                messages.Remove(messages.Find().Single(m => m.Id == 2));
                Assert.Equal(new[] { 1 }, db.Resolve<IMessageRepository>().GetAllMessages().Select(m => m.Id));
            }
        }
    }
}
