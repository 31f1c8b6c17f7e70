/*
 * Runs the client's service tasks end to end against the server shared through
 * NaturDbServerCollection and checks what comes back. Helpers build a seeded activity, commit it
 * with ActivityCommitTask, fetch it with GetActivityByIdentifierTask and search with
 * SearchActivityListTask, each capturing the task's callback result in a local. Most tests commit
 * fresh activities under a journal number built from a new Guid, so their searches and exports
 * count only their own rows although the server is shared. The metadata list tasks get the
 * recording repositories from ServiceFakes, and the export tests read the written workbooks and
 * zip archives back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using log4net;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.GML2;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.Exports;
using Peltezo.Naturdata.Domain.ApiContracts.Inventors;
using Peltezo.Naturdata.Domain.ApiContracts.MainAreas;
using Peltezo.Naturdata.Domain.Impl.ActivityCommitment;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Service
{
    /// <summary>
    /// The service jobs through the real 007 tasks against the replacement server (seed: authority 101, program 11 "Vandhuller",
    /// inventor 500 "Lise", species 401 "Stor vandsalamander", start action 1: 20→30, action 2: 30→40).
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class ServiceTaskTests
    {
        /// <summary>
        /// A single static logger passed to every task.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(ServiceTaskTests));

        /// <summary>
        /// Builds an activity in program 11 of authority 101, with inventor 500 and a species
        /// registration under sub-activity definition 210 and registration definition 221.
        /// speciesId lets a test pick an id the server does not know.
        /// </summary>
        private static ActivityStructure NewActivity(string journal, int speciesId = 401)
        {
            // Id and LocalGUID are new Guids on each call, so no two built activities share a
            // local identity.
            return new ActivityStructure
            {
                Id = Guid.NewGuid(),
                LocalGUID = Guid.NewGuid(),
                AuthorityId = 101,
                ProgramId = 11,
                StartDateTime = new DateTime(2026, 5, 4, 10, 0, 0),
                JournalNumber = journal,
                NoteText = "Vandhul ved skovbrynet",
                Location = new LocationStructure { ID = Guid.NewGuid(), Name = "Skovsøen", ShapeWkt = "POINT (550000 6200000)", SRId = 25832, GeomType = 1 },
                InventorStructures = { new InventorStructure { Identifier = 500 } },
                SubActivityStructures =
                {
                    new SubActivityStructure
                    {
                        Id = Guid.NewGuid(), Name = "Arter", SubActivityDefinitionIdentifier = 210, Order = 1, IsIgnoreLocationRequired = true,
                        SpeciesRegStructures = { new SpeciesRegStructure { SpeciesIdentifier = speciesId, RegDefinitionIdentifier = 221, FrequencyCode = 1 } }
                    }
                }
            };
        }

        /// <summary>
        /// Runs the task synchronously; the returned ExecutionResult carries its Status.
        /// </summary>
        private static ExecutionResult Run(WSTaskBase task)
        {
            return task.Execute();
        }

        /// <summary>Commits an activity as the commit run does: commit, documents are left out, start status.</summary>
        private static ActivityStructure Commit(ActivityStructure activity, List<ReceiptStructure> receipts = null)
        {
            // Set by the refresh callback to the server's version of the activity. Stays null if
            // the task never calls it.
            ActivityStructure refreshed = null;
            var context = new CommitActivityContext();
            // Receipts are copied only when the caller passed a list. The context receives the
            // server id, which must equal the refreshed Identifier.
            var task = new ActivityCommitTask(activity, a => refreshed = a, (a, r) => { if (receipts != null) receipts.AddRange(r); }, Log) { CommitActivityContext = context };
            Run(task);
            Assert.NotNull(refreshed);
            Assert.Equal(context.ActivityId, refreshed.Identifier);
            return refreshed;
        }

        private static ActivityStructure Get(int id)
        {
            // Stays null when the task fails or finds nothing. Tests use that to detect an absent
            // activity.
            ActivityStructure fetched = null;
            Run(new GetActivityByIdentifierTask(id, a => fetched = a, Log));
            return fetched;
        }

        private static ActivitySearchResultStructure Search(ActivitySearchRequest request)
        {
            ActivitySearchResultStructure found = null;
            // The helper asserts that the search succeeded, so a failed search stops the calling
            // test right here.
            Assert.Equal(ProcessStatus.Succeeded, Run(new SearchActivityListTask(Log, request, r => found = r)).Status);
            return found;
        }

        [Fact]
        public void CurrentUser_IsReadFromTheServer()
        {
            CurrentUser user = null;
            // The user task must succeed and report authority 101 with the case-worker role and a
            // non-empty unique key.
            Assert.Equal(ProcessStatus.Succeeded, Run(new GetCurrentUserTask(u => user = u, Log)).Status);
            Assert.Equal(101, user.MunicipalityID);
            Assert.Contains("miljoe_natur_naturdata_sagsbehandler", user.Roles);
            Assert.False(string.IsNullOrEmpty(user.UniqueKey));
        }

        [Fact]
        public void Commit_CreatesThenUpdatesTheSameActivity_AndGetByIdReturnsIt()
        {
            var local = NewActivity("J-" + Guid.NewGuid());
            var receipts = new List<ReceiptStructure>();
            // The commit also writes the server id into the local activity, as the next assertions
            // check.
            var created = Commit(local, receipts);

            Assert.True(created.Identifier > 0);
            Assert.Equal(created.Identifier, local.Identifier);
            Assert.Equal(local.Id, created.Id);
            Assert.Equal(local.LocalGUID, created.LocalGUID);
            Assert.Equal("OK", receipts.First().ResultReason);
            Assert.Equal("Vandhuller", created.ProgramName);
            // A new activity is expected to start in the start action's from-status.
            Assert.Equal(ConstantProvider.StartActionRole.FromStatusID, created.StatusCode);
            Assert.Equal(500, created.InventorStructures.Single().Identifier);
            Assert.True(created.Location.Identifier > 0);

            created.NoteText = "Vandhul ved skovbrynet, udtørret";
            // A second commit with Identifier already set updates that activity and keeps its id.
            var updated = Commit(created);
            Assert.Equal(created.Identifier, updated.Identifier);

            var fetched = Get(created.Identifier);
            Assert.Equal("Vandhul ved skovbrynet, udtørret", fetched.NoteText);
            Assert.Equal(401, fetched.SubActivityStructures.Single().SpeciesRegStructures.Single().SpeciesIdentifier);
        }

        [Fact]
        public void Commit_WithSpeciesTheServerCannotRate_CountsAsCommitted()
        {
            var receipts = new List<ReceiptStructure>();
            // Species 999999 is unknown. The receipt carries code 300, yet the activity still gets
            // a server id.
            var created = Commit(NewActivity("J-" + Guid.NewGuid(), speciesId: 999999), receipts);
            Assert.True(created.Identifier > 0);
            Assert.Equal(300, receipts.First().ResultCode);
        }

        [Fact]
        public void GetById_OfAnUnknownActivity_Fails()
        {
            ActivityStructure fetched = null;
            // An unknown id makes the task fail without calling back.
            var result = Run(new GetActivityByIdentifierTask(987654321, a => fetched = a, Log));
            Assert.Equal(ProcessStatus.Failed, result.Status);
            Assert.Null(fetched);
        }

        [Fact]
        public void Search_FiltersByCriteria_PagesAndCounts_AndTreeGroupsTheHits()
        {
            var journal = "S-" + Guid.NewGuid();
            // Three activities share one journal number; the fourth, under another number, must
            // not appear in the journal searches.
            var ids = Enumerable.Range(0, 3).Select(i => Commit(NewActivity(journal)).Identifier).ToList();
            Commit(NewActivity("other-" + Guid.NewGuid()));

            // With Skip 1 and Take 1 the page holds only the second of the three (ids[1]), while
            // Total still counts all three. A list holding one null WKT is expected to apply no
            // area filter.
            var page = Search(new ActivitySearchRequest { JournalNumber = journal, ProgramIds = new List<int> { 11 }, ShapeWkts = new List<string> { null }, Skip = 1, Take = 1 });
            Assert.Equal(3, page.Total);
            Assert.Equal(ids[1], page.SearchResultStructures.Single().ActivityId);
            var hit = page.SearchResultStructures.Single();
            Assert.Equal("Skovsøen", hit.LocationName);
            Assert.Equal("Testkommune", hit.AuthorityName);
            Assert.Contains("Lise", hit.Inventors);

            // A square near the origin is far from the activity point 550000 6200000, so there are
            // no hits.
            Assert.Equal(0, Search(new ActivitySearchRequest { JournalNumber = journal, ShapeWkts = new List<string> { "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))" } }).Total);
            // The edge of this ring from its first corner to its third passes through 550000
            // 6200000, and all three activities are expected to match.
            Assert.Equal(3, Search(new ActivitySearchRequest { JournalNumber = journal, ShapeWkts = new List<string> { "POLYGON ((549000 6199000, 551000 6199000, 551000 6201000, 549000 6199000))" } }).Total);

            IList<ActivityTreeNodeStructure> nodes = null;
            // FacetType 1 groups the hits by program, 2 by authority and 3 by start year, as the
            // three checks below show.
            Run(new SearchActivityTreeNodesTask(Log, new ActivitySearchRequest { JournalNumber = journal, FacetType = 1 }, n => nodes = n));
            var program = nodes.Single();
            Assert.Equal(ActivityTreeNodeType.Program, program.Type);
            Assert.Equal(11, program.Id);
            Assert.Equal(3, program.TotalActivities);

            Run(new SearchActivityTreeNodesTask(Log, new ActivitySearchRequest { JournalNumber = journal, ProgramIds = new List<int> { 11 }, FacetType = 2 }, n => nodes = n));
            Assert.Equal(ActivityTreeNodeType.Authority, nodes.Single().Type);
            Assert.Equal(101, nodes.Single().Id);

            Run(new SearchActivityTreeNodesTask(Log, new ActivitySearchRequest { JournalNumber = journal, AuthorityIds = new List<int> { 101 }, FacetType = 3 }, n => nodes = n));
            Assert.Equal(ActivityTreeNodeType.Year, nodes.Single().Type);
            Assert.Equal(2026, nodes.Single().Id);
        }

        [Fact]
        public void Delete_RemovesTheActivity_AnUnknownIdCountsAsDeleted_AndACommitOfItStoresItAnew()
        {
            var local = Commit(NewActivity("D-" + Guid.NewGuid()));
            var id = local.Identifier;
            var deleted = new List<int>();
            // A successful delete calls back with the id, and a later Get finds nothing.
            Assert.Equal(ProcessStatus.Succeeded, Run(new ActivityDeleteByIdentifierTask(id, deleted.Add, Log)).Status);
            Assert.Null(Get(id));

            // Deleting the same id again still calls back, so the list holds the id twice.
            Run(new ActivityDeleteByIdentifierTask(id, deleted.Add, Log));
            Assert.Equal(new[] { id, id }, deleted);

            // Committing the deleted activity stores it as a new one under a new id, with its
            // location intact.
            var again = Commit(local);
            Assert.NotEqual(id, again.Identifier);
            Assert.Equal("Skovsøen", Get(again.Identifier).Location.Name);
        }

        [Fact]
        public void Status_StartActionAfterCommit_ThenAWorkflowAction_AndUnknownActivityFallsBackToNew()
        {
            var activity = Commit(NewActivity("T-" + Guid.NewGuid()));
            var started = 0;
            // The task reports the activity's status after the start action through its callback,
            // here 30.
            var validate = new ValidateActivityAfterCommitTask(activity.Id, (g, s) => started = s, Log) { CommitActivityContext = new CommitActivityContext { ActivityId = activity.Identifier } };
            Assert.Equal(ProcessStatus.Succeeded, Run(validate).Status);
            Assert.Equal(30, started);

            int? status = null;
            // Action 2 moves the activity from 30 to 40, and the server then reports 40 as well.
            Assert.Equal(ProcessStatus.Succeeded, Run(new UpdateActivityStatusTask(activity, new ActionRoleStructure { ActionID = 2, FromStatusID = 30, ToStatusID = 40 }, (g, s, alt) => status = s, Log)).Status);
            Assert.Equal(40, status);
            Assert.Equal(40, Get(activity.Identifier).StatusCode);

            // Repeating the same 30 → 40 action once the activity is at 40 fails.
            Assert.Equal(ProcessStatus.Failed, Run(new UpdateActivityStatusTask(activity, new ActionRoleStructure { ActionID = 2, FromStatusID = 30, ToStatusID = 40 }, (g, s, alt) => status = s, Log)).Status);

            activity.Identifier = 987654321;
            // For an activity id the server does not know, the callback reports status 20.
            Run(new UpdateActivityStatusTask(activity, new ActionRoleStructure { ActionID = 2 }, (g, s, alt) => status = s, Log));
            Assert.Equal(20, status);
        }

        [Fact]
        public void Documents_AreUploadedWithTheirLocation_AndDownloadedAgain()
        {
            var activity = Commit(NewActivity("P-" + Guid.NewGuid()));
            var local = new DocumentStructure { Id = Guid.NewGuid(), TitleName = "Foto", LocationStructure = new LocationStructure { Name = "Foto-sted", ShapeWkt = "POINT (550010 6200010)" } };
            var content = Encoding.UTF8.GetBytes("billede");
            // The file name is the local document id plus ".jpg", and the upload carries the
            // document's own location.
            var upload = new DocumentUploadStructure
            {
                LocalDocumentId = local.Id, DocumentTitle = "Foto", DocumentFilename = local.Id + ".jpg", DocumentFiletype = DocumentSupportedFileType.Jpg,
                ContentAsBytes = content, Location = local.LocationStructure
            };
            List<DocumentStructure> done = null;
            // OriginalDocuments lets the task map each upload back to its local document, whose
            // server ids it reports through the callback.
            var put = new DocumentPutAllTask(activity.Identifier, new List<DocumentUploadStructure> { upload }, d => done = d, Log)
            {
                OriginalDocuments = new List<DocumentStructure> { local },
                CommitActivityContext = new CommitActivityContext { ActivityId = activity.Identifier }
            };
            Assert.Equal(ProcessStatus.Succeeded, Run(put).Status);
            Assert.True(done.Single().Identifier > 0);
            Assert.True(done.Single().LocationStructure.Identifier > 0);

            byte[] downloaded = null;
            // local.Identifier is read after the upload, so the task must have written the server
            // id into the original DocumentStructure it was given.
            Assert.Equal(ProcessStatus.Succeeded, Run(new DocumentGetTask(local.Identifier, activity.Identifier, b => downloaded = b, Log)).Status);
            Assert.Equal(content, downloaded);
            Assert.Equal(local.Id, Get(activity.Identifier).DocumentStructures.Single().Id);
        }

        [Fact]
        public void Inventor_IsCreatedUpdatedAndDeleted_AndTheListIsRefilledFromTheServer()
        {
            // A random last name makes the new inventor the only one matched by Single among the
            // authority's inventors.
            var request = new UpsertInventorRequest { FirstName = "Ole", LastName = "Ny-" + Guid.NewGuid().ToString("N").Substring(0, 6), Email = "ole@example.org" };
            // Id 0 creates an inventor, and a non-zero id updates that inventor.
            Assert.Equal(ProcessStatus.Succeeded, Run(new InventorUpdateTask(Log, 0, request)).Status);
            var inventor = Inventors().Single(i => i.LastName == request.LastName);
            Assert.Equal("Ole " + request.LastName, inventor.DisplayName);
            Assert.Equal(101, inventor.AuthorityId);

            request.Telephone = "12345678";
            Assert.Equal(ProcessStatus.Succeeded, Run(new InventorUpdateTask(Log, inventor.Identifier, request)).Status);
            Assert.Equal("12345678", Inventors().Single(i => i.Identifier == inventor.Identifier).Telephone);

            Assert.Equal(ProcessStatus.Succeeded, Run(new InventorDeleteTask(Log, inventor.Identifier, request.LastName)).Status);
            Assert.DoesNotContain(Inventors(), i => i.Identifier == inventor.Identifier);
            // Deleting an inventor that is already gone fails.
            Assert.Equal(ProcessStatus.Failed, Run(new InventorDeleteTask(Log, inventor.Identifier, request.LastName)).Status);
        }

        private static List<InventorStructure> Inventors()
        {
            var repository = new RecordingInventorRepository();
            var metadata = new RecordingClientMetadataRepository();
            // IsGettingFromService makes the task fetch the list into the recording repository.
            // The BuiltVersion given is expected to be stored under "Inventors".
            var task = new GetInventorListTask(repository, metadata, Log) { IsGettingFromService = true, ClientMetadata = new ClientMetadata { ObjectName = "Inventors", BuiltVersion = 2 } };
            Assert.Equal(ProcessStatus.Succeeded, task.Execute().Status);
            Assert.Equal(2, metadata.GetBy("Inventors").BuiltVersion);
            return repository.Table;
        }

        [Fact]
        public void MainArea_IsCreatedUpdatedListedAsOwnAndDeleted()
        {
            var name = "Mit sted " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var request = new UpsertMainAreaRequest { Name = name, ShapeWkt = "POLYGON ((550000 6200000, 551000 6200000, 551000 6201000, 550000 6200000))", UsageType = 1 };
            Assert.Equal(ProcessStatus.Succeeded, Run(new UpdateUserMainAreaTask(Log, request)).Status);

            IEnumerable<MainAreaItemDto> own = null;
            // Lists the user's own main areas so the newly created one can be found by its unique
            // name.
            Run(new GetCollectionUserMainAreaListTask(Log, l => own = l, new TestUser(), true));
            var area = own.Single(a => a.Name == name);

            request.Id = area.Id;
            request.Name = name + " (rettet)";
            // Setting Id turns the same request into an update of that area.
            Assert.Equal(ProcessStatus.Succeeded, Run(new UpdateUserMainAreaTask(Log, request)).Status);
            Run(new GetCollectionUserMainAreaListTask(Log, l => own = l, new TestUser(), true));
            Assert.Equal(request.Name, own.Single(a => a.Id == area.Id).Name);

            var delete = new DeleteUserMainAreaTask(Log, area.Id, request.Name);
            Assert.Equal(ProcessStatus.Succeeded, Run(delete).Status);
            Run(new GetCollectionUserMainAreaListTask(Log, l => own = l, new TestUser(), true));
            Assert.DoesNotContain(own, a => a.Id == area.Id);
        }

        [Fact]
        public void Locations_ArePagedIntoTheRepository_AndOnlyChangesAfterTheLastUpdate()
        {
            // pages of 3: MaxLocationsToFetch of the tests' settings
            var repository = new RecordingLocationRepository();
            var metadata = new RecordingClientMetadataRepository();
            var progress = new List<string>();
            // FreshDownload asks for every location, not just recent changes.
            var task = new GetLocationListTask(new TestUser(), repository, metadata, Log)
            {
                FreshDownload = true, OnProgress = progress.Add, ClientMetadata = new ClientMetadata { ObjectName = "Locations", BuiltVersion = 4 }
            };
            Assert.Equal(ProcessStatus.Succeeded, task.Execute().Status);
            // Seven locations arrive as pages of 3, 3 and 1, with no id repeated.
            Assert.Equal(new[] { 3, 3, 1 }, repository.Pages.Select(p => p.Count));
            Assert.Equal(7, repository.Pages.SelectMany(p => p).Select(l => l.Id).Distinct().Count());
            // The last progress message counts the last location of all 7.
            Assert.Equal("Henter sted 7 af 7", progress.Last());
            Assert.Equal(4, metadata.GetBy("Locations").BuiltVersion);

            repository.Pages.Clear();
            repository.LastUpdatedAt = new DateTime(2026, 3, 1);
            // Without FreshDownload the task takes changes after LastUpdatedAt. Drops staying at 1
            // shows that only the fresh download dropped the table, and 2 changed locations
            // arrive.
            Assert.Equal(ProcessStatus.Succeeded, new GetLocationListTask(new TestUser(), repository, metadata, Log).Execute().Status);
            Assert.Equal(1, repository.Drops);
            Assert.Equal(2, repository.Pages.SelectMany(p => p).Count());
        }

        [Fact]
        public void Export_WritesOneWorkbookPerActivityType_TheSpeciesWorkbook_AndTheGeometry()
        {
            var journal = "X-" + Guid.NewGuid();
            var id = Commit(NewActivity(journal)).Identifier;
            var criterion = new SearchCriterionStructure { JournalIdentifier = journal };
            var folder = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string done = null;
                // SignedInToken starts the export only while the sign-in is valid, and the
                // finished callback reports the target folder.
                Assert.Equal(ProcessStatus.Succeeded, new ExportActivityTask(Log, new SignedInToken(), folder, criterion, p => { }, p => done = p).Execute().Status);
                Assert.Equal(folder, done);
                // The workbook is named after the program. Ordinal sorting puts "Ændringshistorik"
                // last because "Æ" has a higher code than the ASCII letters.
                var sheets = ReadWorkbook(Path.Combine(folder, "Vandhuller.xlsx"));
                Assert.Equal(new[] { "Aktiviteter", "ArtReg", "Dokumenter", "Ændringshistorik" }, sheets.Keys.OrderBy(k => k, StringComparer.Ordinal));
                Assert.Contains(id.ToString(), sheets["Aktiviteter"]);
                Assert.Contains("Stor vandsalamander", sheets["ArtReg"]);

                done = null;
                Assert.Equal(ProcessStatus.Succeeded, new ExportActivitySpeciesTask(Log, new SignedInToken(), folder, criterion, p => { }, p => done = p).Execute().Status);
                // The species export writes one workbook with a single sheet.
                Assert.Contains("Stor vandsalamander", ReadWorkbook(Path.Combine(folder, "ActivitySpecies.xlsx")).Values.Single());
            }
            finally
            {
                // The folder is deleted even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ExportGeometry_GmlShapefileAndMapInfo_AreZipsOfTheirFiles_WithOneFeaturePerActivity()
        {
            var journal = "G-" + Guid.NewGuid();
            var ids = new[] { Commit(NewActivity(journal)).Identifier, Commit(NewActivity(journal)).Identifier };
            var criterion = new SearchCriterionStructure { JournalIdentifier = journal };
            // Runs one geometry export and unpacks the returned zip into a map from entry name to
            // file bytes.
            Func<ExportGeomFormat, Dictionary<string, byte[]>> export = format =>
            {
                byte[] zip = null;
                Assert.Equal(ProcessStatus.Succeeded, Run(new ExportGeometryTask(criterion, format, b => zip = b, Log)).Status);
                using (var archive = Ionic.Zip.ZipFile.Read(new MemoryStream(zip)))
                    return archive.Entries.ToDictionary(e => e.FileName, e => { var m = new MemoryStream(); e.Extract(m); return m.ToArray(); });
            };

            var gml = XDocument.Load(new MemoryStream(export(ExportGeomFormat.GML)["Aktiviteter.gml"])).Descendants("Aktivitet").ToList();
            // One "Aktivitet" element per activity, in commit order, each with its id attribute.
            Assert.Equal(ids.Select(i => i.ToString()), gml.Select(a => a.Attribute("id").Value));
            // Each feature's geometry, read back from GML, is the activity point 550000 6200000.
            Assert.All(gml, a => Assert.Equal(new Coordinate(550000, 6200000), new GMLReader().Read(new XDocument(a.Element("Geometri").Elements().Single())).Coordinate));

            var shp = export(ExportGeomFormat.ShapeFile);
            // Point geometries are written as one "Punkter" shapefile set of five files.
            Assert.Equal(new[] { "Punkter.cpg", "Punkter.dbf", "Punkter.prj", "Punkter.shp", "Punkter.shx" }, shp.Keys.OrderBy(k => k, StringComparer.Ordinal));
            var features = NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(new MemoryStream(shp["Punkter.shp"]), new MemoryStream(shp["Punkter.dbf"]));
            Assert.Equal(ids, features.Select(f => Convert.ToInt32(f.Attributes["Id"])));
            Assert.All(features, f => Assert.Equal("Vandhuller", f.Attributes["Program"]));

            var mapInfo = export(ExportGeomFormat.MapInfo);
            // The geometry lines follow the "Data" line of the MIF file, one point per activity.
            Assert.Equal(new[] { "Point 550000 6200000", "Point 550000 6200000" }, Encoding.UTF8.GetString(mapInfo["Aktiviteter.mif"]).Split('\n').SkipWhile(l => l != "Data").Skip(1).Where(l => l != ""));
            // Each MID row is the activity id followed by the quoted program name.
            Assert.Equal(ids.Select(i => i + ",\"Vandhuller\""), Encoding.UTF8.GetString(mapInfo["Aktiviteter.mid"]).Split('\n').Where(l => l != ""));
        }

        /// <summary>Sheet name → all cell texts of the sheet, joined.</summary>
        private static Dictionary<string, string> ReadWorkbook(string path)
        {
            // Opened read-only; the file is only inspected.
            using (var document = SpreadsheetDocument.Open(path, false))
            {
                var part = document.WorkbookPart;
                // A workbook without a shared string table gets an empty list, so no lookup is
                // made.
                var shared = part.SharedStringTablePart == null ? new List<string>() : part.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(s => s.InnerText).ToList();
                return part.Workbook.Descendants<Sheet>().ToDictionary(s => s.Name.Value, s =>
                    string.Join("|", ((WorksheetPart)part.GetPartById(s.Id)).Worksheet.Descendants<Cell>().Select(c =>
                        c.DataType != null && c.DataType.Value == CellValues.SharedString ? shared[int.Parse(c.CellValue.Text)] : c.InnerText)));
            }
        }
    }
}
