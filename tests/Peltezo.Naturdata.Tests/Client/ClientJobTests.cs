/*
 * Exercises the client's non-UI jobs end to end against the shared test server collection. Each
 * test first reads ClientSession.User, so the lazily started session (container, user database,
 * downloaded metadata) exists before anything is resolved. The helpers save a local activity
 * through IActivityService and read it back through the read-model facade. They also run the
 * commit task chain that ActivityCommitmentService builds through ScenarioImpl and return the
 * summary task, whose HasFailedTask the tests check. Other tests cover local search, offline map
 * tile download and deletion, shapefile and coordinate transforms, and the change-script runner,
 * restoring the session user afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Dapper;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Infrastructure.Maps;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Impl.ActivityCommitment;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Tests.TestSupport;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// The client's jobs below its screens, in the signed-in session of ClientSession, against the replacement server
    /// (seed: authority 101, program 11 "Vandhuller" with the required code registration 220, status 30 demands it).
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class ClientJobTests
    {
        /// <summary>
        /// Resolves from the static Container.Current, so callers must have read ClientSession.User
        /// first; ClientSession.Start installs its Windsor container into Container.
        /// </summary>
        internal static T Resolve<T>() { return Container.Current.Resolve<T>(); }

        /// <summary>
        /// Opens a new connection from the connection string AppConfigManager builds for the
        /// logged-in user, and callers dispose it with using. The change-script tests call it after
        /// switching the logged-in user and read that user's database through it.
        /// </summary>
        internal static SQLiteConnection UserDb()
        {
            var connection = new SQLiteConnection(AppConfigManager.Instance.BuildConnectionString());
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Builds a minimal activity in program 11 with one sub-activity and one inventor, saves it
        /// locally and returns the stored read model, so callers get its local Id. A fresh journal
        /// number per call lets a test find this activity's error message in the commit history.
        /// </summary>
        internal static ActivityStructure SaveLocalActivity(int statusCode, bool complete, ChildActivityStructure child = null)
        {
            var sub = new SubActivityStructure { Id = Guid.NewGuid(), Name = "Arter", SubActivityDefinitionIdentifier = 210, Order = 1, IsIgnoreLocationRequired = true };
            // Only a complete activity gets the code registration 220 and a purpose; without them,
            // status 30 makes the commit fail in the incomplete-activity test.
            if (complete) sub.CodeRegStructures.Add(new CodeRegStructure { RegDefinitionIdentifier = 220, CodeIdentifier = 302 });
            var activity = new ActivityStructure
            {
                LocalGUID = Guid.NewGuid(), AuthorityId = 101, ProgramId = 11, ProgramName = "Vandhuller", StatusCode = statusCode, PurposeId = complete ? 601 : (int?)null,
                StartDateTime = new DateTime(2026, 5, 4, 10, 0, 0), JournalNumber = "J-" + Guid.NewGuid(),
                Location = new LocationStructure { ID = Guid.NewGuid(), Name = "Skovsøen", ShapeWkt = "POINT (550000 6200000)", SRId = 25832, GeomType = 1 },
                InventorStructures = { new InventorStructure { Identifier = 500 } },
                SubActivityStructures = { sub }
            };
            // The optional child is attached before saving so it is stored together with the
            // parent.
            if (child != null) activity.ChildActivityStructures.Add(child);
            // SaveLocallyNewActivity returns the local id, and the facade's read model is what the
            // commit and document jobs take as input.
            var id = Resolve<IActivityService>().SaveLocallyNewActivity(activity);
            return Resolve<IActivityReadModelFacade>().GetById(id);
        }

        /// <summary>
        /// Builds the commit chain for a single activity and runs it. The summary is the out task
        /// BuildTasks hands back, which records whether any task failed; turnOnAdditionAction is
        /// passed through unchanged.
        /// </summary>
        internal static CommitActivitySummaryTask RunCommit(ActivityStructure activity, bool turnOnAdditionAction = true)
        {
            // BuildTasks is called on the concrete ActivityCommitmentService, so the resolved
            // interface is cast to it; a different registration would throw InvalidCastException.
            var service = (ActivityCommitmentService)Resolve<IActivityCommitmentService>();
            CommitActivitySummaryTask summary;
            var tasks = service.BuildTasks(new List<ActivityStructure> { activity }, turnOnAdditionAction, out summary);
            // Commit runs them in a MultiStepsTaskScenario, whose dispatcher call Mono's WindowsBase lacks; the chain has no child tasks, so it runs the same here
            new ScenarioImpl("Indlevering af aktiviteter", tasks).ExecuteRegisteredTasks(new WaitDialogModel());
            return summary;
        }

        /// <summary>
        /// Checks what ClientSession.Start left behind. The logged-in user is the stored one, the
        /// user database has the DbChanges table, its path lies inside the user's folder,
        /// data-location components resolve, and the metadata download completed and loaded program
        /// 11.
        /// </summary>
        [Fact]
        public void UserSession_OfSignedInUser_CreatesMigratedDatabase_InstallsUserComponents_AndDownloadsMetadata()
        {
            var user = ClientSession.User;

            Assert.Same(user, ApplicationContext.Current.LoggedInUser.UserMetadata);
            Assert.Contains(ApplicationContext.Current.UserMetadatas, u => u.UniqueAccountKey == user.UniqueAccountKey);
            using (var db = UserDb())
                Assert.Equal(1, db.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'DbChanges'"));
            // The connection string has the form Data Source="path", so splitting on the quote
            // puts the path at index 1.
            Assert.StartsWith(user.Path, AppConfigManager.Instance.BuildConnectionString().Split('"')[1]);
            Assert.NotNull(Resolve<IActivityCommitHistoryReadRepository>());
            Assert.Equal(ProcessStatus.Completed, ClientSession.MetadataDownload);
            Assert.Equal("Vandhuller", Resolve<IProgramRepository>().GetBy(11).Name);
        }

        /// <summary>
        /// A complete local activity is committed, after which the local copy must carry a positive
        /// server Identifier, Committed status and the start action's target status. Exactly one
        /// history row must be stored, with that Identifier, and at least one receipt.
        /// </summary>
        [Fact]
        public void CommitService_CommitsALocalActivity_LocalCopyGetsServerId_ReceiptsAndHistoryStored()
        {
            var user = ClientSession.User;
            var local = SaveLocalActivity(20, true);

            var summary = RunCommit(local);

            var history = Resolve<IActivityCommitHistoryReadRepository>().GetFor(local.Id).Single();
            // The history's error message is the assertion text, so a server-side failure shows up
            // in the test output.
            Assert.True(history.ErrorMessage == null, history.ErrorMessage);
            Assert.False(summary.HasFailedTask);
            var committed = Resolve<IActivityReadModelFacade>().GetById(local.Id);
            Assert.True(committed.Identifier > 0);
            Assert.Equal(LocalActivityStatus.Committed, committed.LocalStatus);
            Assert.Equal(ConstantProvider.StartActionRole.ToStatusID, committed.StatusCode);
            Assert.Equal(committed.Identifier, history.ActivityId);
            using (var db = UserDb())
                Assert.True(db.ExecuteScalar<int>("SELECT count(*) FROM AktivitetKvittering") > 0);
        }

        /// <summary>
        /// SaveLocalActivity(30, false) leaves out the registration that status 30 demands, so the
        /// commit must fail. The local copy keeps Identifier 0, CheckErrorFor is expected to return
        /// just this id, and the stored error names the journal number.
        /// </summary>
        [Fact]
        public void CommitService_AnIncompleteActivityWhoseStatusDemandsData_IsNotSent_AndTheErrorIsInTheHistory()
        {
            var user = ClientSession.User;
            var local = SaveLocalActivity(30, false);

            var summary = RunCommit(local);

            Assert.True(summary.HasFailedTask);
            Assert.Equal(0, Resolve<IActivityReadModelFacade>().GetById(local.Id).Identifier);
            Assert.Equal(new[] { local.Id }, Resolve<IActivityCommitHistoryReadRepository>().CheckErrorFor(new List<Guid> { local.Id }));
            Assert.Contains(local.JournalNumber, Resolve<IActivityCommitHistoryReadRepository>().GetFor(local.Id).Single().ErrorMessage);
        }

        /// <summary>
        /// Runs the search task once per state with an empty keyword, each callback capturing its
        /// list. An uncommitted activity must appear under LocalActivity and Opened, but not under
        /// Committed.
        /// </summary>
        [Fact]
        public void SearchLocalActivitiesTask_ListsTheLocalActivitiesOfTheChosenState()
        {
            var user = ClientSession.User;
            var open = SaveLocalActivity(20, false);
            List<ActivityItemModel> all = null, opened = null, committed = null;

            // The asserts read the lists straight after Execute, so the callbacks must have run
            // synchronously by then.
            new SearchLocalActivitiesTask(new SearchActivityOnViewCriterion { ActivityState = ActivityState.LocalActivity, Keyword = "" }, Resolve<IActivityService>(), l => all = l).Execute();
            new SearchLocalActivitiesTask(new SearchActivityOnViewCriterion { ActivityState = ActivityState.Opened, Keyword = "" }, Resolve<IActivityService>(), l => opened = l).Execute();
            new SearchLocalActivitiesTask(new SearchActivityOnViewCriterion { ActivityState = ActivityState.Committed, Keyword = "" }, Resolve<IActivityService>(), l => committed = l).Execute();

            Assert.Contains(all, a => a.Id == open.Id);
            Assert.Contains(opened, a => a.Id == open.Id);
            Assert.DoesNotContain(committed, a => a.Id == open.Id);
        }

        /// <summary>
        /// Two grid areas are downloaded and one is then deleted. The asserts require the areas to
        /// share some tiles but not all, so deleting the second must keep the shared tiles.
        /// </summary>
        [Fact]
        public void OfflineMapWorker_DownloadsTheChosenAreasTiles_AndDeletingOneAreaKeepsTheTilesOthersUse()
        {
            var user = ClientSession.User;
            var areas = Resolve<IOfflineMapAreaRepository>();
            var statuses = new List<OfflineMapStatusPayload>();
            // Subscribing on the publisher thread with the reference kept alive collects every
            // status the worker publishes, in order; the last one must be Done.
            Resolve<IEventAggregator>().GetEvent<OfflineMapStatusUpdatedEvent>().Subscribe(statuses.Add, ThreadOption.PublisherThread, true);
            var grid = MapFactory.CreateGridAreas(OfflineMapType.Tile1km);
            var first = grid[1000];
            var second = grid[1001];
            // Both areas are flagged new and non-empty and persisted with Update before the worker
            // runs.
            first.IsNew = second.IsNew = true;
            first.IsEmpty = second.IsEmpty = false;
            areas.Update(new List<OfflineMapArea> { first, second });

            var worker = Resolve<OfflineMapWorker>();
            worker.Run();

            Assert.True(statuses.Last().Type == OfflineMapStatusType.Done, statuses.Last().ErrorMessage);
            Assert.True(areas.GetList(OfflineMapType.Tile1km).All(a => a.Completed && !a.IsNew));
            // The tiles live in a separate SQLite file at BaseOfflineMapFilePath: tiles holds the
            // image data and area_tiles links area ids to tile ids.
            using (var db = new SQLiteConnection("Data Source=\"" + AppConfigManager.Instance.BaseOfflineMapFilePath + "\""))
            {
                var tiles = db.ExecuteScalar<int>("SELECT count(*) FROM tiles WHERE tile_data IS NOT NULL");
                Assert.Equal(statuses.Last().TotalTiles, tiles);
                // onlySecond counts tiles used by the second area and not by the first. Requiring
                // 0 < onlySecond < secondTiles proves the areas overlap partly; for example, 12
                // tiles for the second with 4 not in the first gives onlySecond 4.
                var onlySecond = db.ExecuteScalar<int>("SELECT count(DISTINCT tile_id) FROM area_tiles WHERE area_id = @second AND tile_id NOT IN (SELECT tile_id FROM area_tiles WHERE area_id = @first)", new { first = first.Id, second = second.Id });
                var secondTiles = db.ExecuteScalar<int>("SELECT count(*) FROM area_tiles WHERE area_id = @second", new { second = second.Id });
                Assert.True(onlySecond > 0 && onlySecond < secondTiles);
                // Any stored tile's index is requested from the offline tile layer, checking that
                // the layer reads from this same file.
                var tile = db.QueryFirst<TileDataIndex>("SELECT zoom_level AS Level, tile_column AS Column, tile_row AS Row FROM tiles LIMIT 1");
                Assert.NotNull(MapFactory.GetOfflineTileLayer(MapLayerType.BaseOffline, 25832).TileSource.GetTile(new BruTile.TileInfo { Index = new BruTile.TileIndex(tile.Column, tile.Row, tile.Level.ToString()) }));

                // Deletion flags the area and runs the worker again, which must drop the area, its
                // links and only the tiles no other area uses: 30 tiles with 4 unique to the
                // second leaves 26.
                second.Deleted = true;
                areas.Update(new List<OfflineMapArea> { second });
                worker.Run();

                Assert.Equal(new[] { first.Id }, areas.GetList(OfflineMapType.Tile1km).Select(a => a.Id));
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT count(*) FROM area_tiles WHERE area_id = @second", new { second = second.Id }));
                Assert.Equal(tiles - onlySecond, db.ExecuteScalar<int>("SELECT count(*) FROM tiles"));
            }
        }

        /// <summary>
        /// Writes a one-polygon shapefile to the temp folder and reads it back as WKT. It also
        /// transforms a point to WGS84 degrees and back, and the round trip must land within 0.01
        /// of the start in each axis.
        /// </summary>
        [Fact]
        public void GeometryService_ReadsAShapefileToWkt_AndTransformsBetween25832And4326()
        {
            var user = ClientSession.User;
            var service = Resolve<IGeometryService>();
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".shp");
            // The ring ends on its first coordinate because a polygon shell must be closed.
            var polygon = new GeometryFactory().CreatePolygon(new[] { new Coordinate(550000, 6200000), new Coordinate(551000, 6200000), new Coordinate(551000, 6201000), new Coordinate(550000, 6200000) });
            NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[] { new Feature(polygon, new AttributesTable { { "Id", 1 } }) }, file);

            var wkt = service.ConvertToWktFromGisFile(file);
            var wgs84 = service.TransformCoordinateSystem("POINT (550000 6200000)", 25832, 4326);
            var back = new NetTopologySuite.IO.WKTReader().Read(service.TransformCoordinateSystem(wgs84, 4326, 25832)).Coordinate;

            // The comparison is topological, so a different start point or ring orientation after
            // the shapefile round trip still counts as equal.
            Assert.True(new NetTopologySuite.IO.WKTReader().Read(wkt).EqualsTopologically(polygon));
            var lonLat = new NetTopologySuite.IO.WKTReader().Read(wgs84).Coordinate;
            Assert.InRange(lonLat.X, 9.7, 9.9);
            Assert.InRange(lonLat.Y, 55.9, 56.0);
            Assert.InRange(back.X, 549999.99, 550000.01);
            Assert.InRange(back.Y, 6199999.99, 6200000.01);
        }

        /// <summary>
        /// Switches to a fresh user whose NaturData.db has a table but no DbChanges log, adds one
        /// change script and runs the manager twice. The database must be replaced (Old is gone),
        /// the script applied (the Priority column exists) and logged exactly once.
        /// </summary>
        [Fact]
        public void ChangeScriptManager_ReplacesADatabaseWithoutChangeLog_AndRunsEachChangeScriptOnce()
        {
            var session = ClientSession.User;
            var scripts = Path.Combine(ConfigurationHelper.ExecutionPath, "Resources", "Db", "ChangesScripts");
            var script = Path.Combine(scripts, "9999_test_priority.sql");
            // NewUser only creates the user's folder; the user is set as logged in but not saved
            // to ApplicationContext.
            var user = ClientSession.NewUser("Gammel Bruger");
            Directory.CreateDirectory(scripts);
            // The script is written into the scripts folder before the runs and deleted in
            // finally, so no other test or session runs it.
            File.WriteAllText(script, "ALTER TABLE [Message] ADD COLUMN [Priority] int;");
            try
            {
                ApplicationContext.Current.LoggedInUser.SetUserMetadata(user);
                using (var old = new SQLiteConnection("Data Source=\"" + Path.Combine(user.Path, "NaturData.db") + "\""))
                {
                    old.Open();
                    old.Execute("CREATE TABLE Old (Id int)");
                }

                new ChangeScriptManager(ClientSession.Log).DetectAndRun();
                // The second run must find the script already in DbChanges; running it again would
                // add the column twice.
                new ChangeScriptManager(ClientSession.Log).DetectAndRun();

                using (var db = UserDb())
                {
                    Assert.Equal(0, db.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE name = 'Old'"));
                    // count(Priority) succeeds only if the column was added; it counts non-null
                    // values, so it is 0 on an empty or untouched table.
                    Assert.Equal(0, db.ExecuteScalar<int>("SELECT count(Priority) FROM Message"));
                    Assert.Equal(new[] { "9999_test_priority.sql" }, db.Query<string>("SELECT ExecutedScriptFile FROM DbChanges"));
                }
            }
            finally
            {
                File.Delete(script);
                // Restoring the session user sends UserDb and the other tests back to the shared
                // session's database.
                ApplicationContext.Current.LoggedInUser.SetUserMetadata(session);
            }
        }

        /// <summary>
        /// Exactly one of the two scripts must end up in DbChanges, so a script that succeeded is
        /// recorded even though the other one failed.
        /// </summary>
        [Fact]
        public void ChangeScriptManager_RecordsTheScriptsThatRanBeforeOneFailed()
        {
            var session = ClientSession.User;
            var scripts = Path.Combine(ConfigurationHelper.ExecutionPath, "Resources", "Db", "ChangesScripts");
            // both create the same table, so whichever runs first succeeds and the other fails
            var first = Path.Combine(scripts, "9997_table.sql");
            var second = Path.Combine(scripts, "9998_table.sql");
            var user = ClientSession.NewUser("Afbrudt Bruger");
            Directory.CreateDirectory(scripts);
            File.WriteAllText(first, "CREATE TABLE T9997 (Id int);");
            File.WriteAllText(second, "CREATE TABLE T9997 (Id int);");
            try
            {
                ApplicationContext.Current.LoggedInUser.SetUserMetadata(user);
                // DetectAndRun must return without throwing despite the failing script, or the
                // assert below is never reached.
                new ChangeScriptManager(ClientSession.Log).DetectAndRun();
                using (var db = UserDb())
                    Assert.Single(db.Query<string>("SELECT ExecutedScriptFile FROM DbChanges WHERE ExecutedScriptFile IN ('9997_table.sql', '9998_table.sql')"));
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
                ApplicationContext.Current.LoggedInUser.SetUserMetadata(session);
            }
        }
    }
}
