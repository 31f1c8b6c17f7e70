/*
 * Checks the client's metadata repositories and query helpers against one user's SQLite metadata
 * database, filled once for the whole test class. DownloadedMetadata builds a MetadataStore. It
 * then finds each registered component whose implementation sits in StedMetadataManager's
 * namespace and whose type name ends in "Repository", and calls FetchDataFromServer on it. xUnit
 * shares that fixture across every test in MetadataQueryTests, and each test resolves a repository
 * from the same store. Some tests add rows through raw SQL or the repository's own insert methods
 * before asserting what the queries return. Because the database is shared, rows one test adds
 * stay in place for any test that runs later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.MetadataRepository;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Metadata
{
    /// <summary>The metadata lists downloaded once (each repository's FetchDataFromServer) into one user's database.</summary>
    public sealed class DownloadedMetadata : IDisposable
    {
        /// <summary>
        /// Owned by this fixture and released in Dispose, which also deletes the store's temporary
        /// folder and with it the metadata database.
        /// </summary>
        internal readonly MetadataStore Store = new MetadataStore();

        /// <summary>
        /// Runs once per test class, before the first test, so every test starts from the full
        /// downloaded lists.
        /// </summary>
        public DownloadedMetadata()
        {
            // GetAssignableHandlers(typeof(object)) yields every registered handler, and the
            // filter narrows them to the repositories' namespace and type name. The call on the
            // resolved service is bound at run time through dynamic, so a matching service without
            // a parameterless FetchDataFromServer throws a RuntimeBinderException here.
            foreach (var handler in Store.Container.Kernel.GetAssignableHandlers(typeof(object)).Where(h => h.ComponentModel.Implementation.Namespace == typeof(StedMetadataManager).Namespace
                && h.ComponentModel.Implementation.Name.EndsWith("Repository")))
                ((dynamic)Store.Container.Resolve(handler.ComponentModel.Services.First())).FetchDataFromServer();
        }

        public void Dispose()
        {
            Store.Dispose();
        }
    }

    /// <summary>The queries the client's jobs rest on, over the downloaded seed lists (plus rows the seed lacks).</summary>
    [Collection(NaturDbServerCollection.Name)]
    public class MetadataQueryTests : IClassFixture<DownloadedMetadata>
    {
        /// <summary>
        /// The same instance for every test in the class, so inserts made by one test persist into
        /// the others.
        /// </summary>
        private readonly MetadataStore _store;

        public MetadataQueryTests(DownloadedMetadata metadata)
        {
            _store = metadata.Store;
        }

        [Fact]
        public void Programs_FormATreeByParent_AndOnlyActiveChildrenAreOffered()
        {
            // Adds program 12 under parent 10. Since GetActiveChildren(10) must still return just
            // 11 and 14, this row is expected to be left out as a child that is not active.
            _store.Sql("INSERT INTO Program VALUES(12, 10, 'Gammel type', 2, 0, 0, 0, 0, 1, 0, 0, '[101]')");
            var programs = _store.Get<IProgramRepository>();

            // Program 11 is a seeded child of 10 that allows authority 101 and has no children,
            // which is why DoesActiveChildExist(11) is expected to be false.
            var vandhuller = programs.GetAll().Single(p => p.Identifier == 11);
            Assert.Equal(10, vandhuller.ParentId);
            Assert.Equal(new[] { 101 }, vandhuller.AllowedAuthorities);
            Assert.Empty(vandhuller.Children);
            Assert.True(programs.GetBy(11).UseMainAreaGrouping);
            // Assert.Equal on sequences compares element by element, so the active children must
            // come back in the order 11, then 14.
            Assert.Equal(new[] { 11, 14 }, programs.GetActiveChildren(10).Select(p => p.Identifier));
            Assert.True(programs.DoesActiveChildExist(10));
            Assert.False(programs.DoesActiveChildExist(11));
        }

        [Fact]
        public void ActivityDefinition_HoldsItsSubActivityDefinitionsWithTheirRegistrationDefinitions()
        {
            var definitions = _store.Get<IActivityDefinitionRepository>();

            // Definition 11 is expected to hold sub-activity definitions 210 and 211 in that
            // order. Index 0 is the species one whose registration definitions are checked next.
            var definition = definitions.GetBy(11);
            Assert.Equal(new[] { 210, 211 }, definition.SubActivityDefinitionStructures.Select(s => s.Id));
            var arter = definition.SubActivityDefinitionStructures[0];
            Assert.True(arter.IsPoint);
            // The registration definitions must come back in exactly this RegTypeCode order, not
            // just as a matching set.
            Assert.Equal(new[] { RegType.KodeReg, RegType.ArtReg, RegType.NumReg, RegType.NatTypReg, RegType.TxtReg }, arter.RegDefinitionStructures.Select(r => r.RegTypeCode).ToArray());
            var fundne = arter.RegDefinitionStructures.Single(r => r.Identifier == 221);
            Assert.Equal(310, fundne.SpeciesFrequencyListCode);
            Assert.True(fundne.IsFrequency);
            Assert.Equal(500, arter.RegDefinitionStructures.Single(r => r.Identifier == 222).MaxMeasure);
            Assert.Equal(1, definition.SubActivityDefinitionStructures[1].VBVID);

            // An unknown id yields null. The list overloads return only the matches, so unknown id
            // 99 is dropped, and lookup by program name finds the same definition.
            Assert.Null(definitions.GetBy(99));
            Assert.Equal(new[] { 11 }, definitions.GetBy(new List<int> { 11, 99 }).Select(d => d.ProgramIdentifier));
            Assert.Equal(new[] { 11 }, definitions.GetBy(new List<string> { "Vandhuller" }).Select(d => d.ProgramIdentifier));
        }

        [Fact]
        public void Species_CarryTheSynonymsAndListsTheSpeciesSearchLooksIn()
        {
            var species = _store.Get<ISpeciesRepository>();

            var all = species.GetAll();
            // Checks that GetAll already returns species sorted by Danish name under ordinal
            // comparison, that is, by character code rather than by culture rules.
            Assert.Equal(all.Select(s => s.DanishName).OrderBy(n => n, StringComparer.Ordinal), all.Select(s => s.DanishName));
            var stor = species.GetBy(401);
            Assert.Equal(new[] { "Kamsalamander" }, stor.DanishSynonyms);
            Assert.Equal(1, stor.SpeciesLists.Single().SpeciesListTypeId);
            Assert.Equal(801, stor.TaxonomyID);
            Assert.Empty(stor.ParentIds);
            Assert.Equal(new[] { "Triturus vulgaris" }, species.GetBy(402).LatinSynonyms);
            // Unknown id 999 is dropped. OrderBy makes the check independent of the order in which
            // the repository returns the rows.
            Assert.Equal(new[] { 402, 404 }, species.GetBy(new List<int> { 402, 404, 999 }).Select(s => s.Id).OrderBy(i => i));
        }

        [Fact]
        public void VisibleByValueRules_OnlyActiveRulesOfTheDefinitionApply()
        {
            // Adds rule 2 on registration definition 220. GetActiveListByRegDefId(220) must still
            // return only rule 1, so this row is expected to count as inactive, while GetBy(2)
            // still finds it.
            _store.Sql("INSERT INTO VisibleByValue VALUES(2, 220, 0, 0, '301')");
            var rules = _store.Get<IVisibleByValueRepository>();

            var active = rules.GetActiveListByRegDefId(220).Single();
            Assert.Equal(1, active.VBVID);
            Assert.True(active.Visible);
            Assert.Equal("304", active.Kriterie);
            Assert.Empty(rules.GetActiveListByRegDefId(221));
            Assert.Equal(220, rules.GetBy(2).RegDefinitionId);
            Assert.Equal(new[] { 1, 2 }, rules.GetBy(new List<int> { 1, 2 }).Select(r => r.VBVID).OrderBy(i => i));
        }

        [Fact]
        public void StatusLookups_DecideEditabilityAndRequiredData()
        {
            // The store serves as the ICurrentUser of authority 101. The three checks show that
            // both status and authority decide editability: status 20 at 101 is editable, but
            // status 40 at 101 and status 20 at 102 are not.
            var checker = new ActivityStatusChecker(_store, _store.Get<IStatusRepository>());

            Assert.True(checker.IsEditable(new ActivityStructure { StatusCode = 20, AuthorityId = 101 }));
            Assert.False(checker.IsEditable(new ActivityStructure { StatusCode = 40, AuthorityId = 101 }));
            Assert.False(checker.IsEditable(new ActivityStructure { StatusCode = 20, AuthorityId = 102 }));
            // Required data is expected for status 30 but not for status 20.
            Assert.True(checker.HasRequiredData(new ActivityStructure { StatusCode = 30 }));
            Assert.False(checker.HasRequiredData(new ActivityStructure { StatusCode = 20 }));
            Assert.Equal(4, _store.Get<IStatusRepository>().GetAll().Count);
        }

        [Fact]
        public void MainAreas_AreListedByAuthorityAndUsage_AndKeptUpToDateLocally()
        {
            var mainAreas = _store.Get<IMainAreaRepository>();
            // Two areas of authority 101 with different usage types, plus one of authority 102
            // that the authority queries must leave out.
            mainAreas.InsertOrReplace(new List<MainAreaStructure>
            {
                new MainAreaStructure { Id = 951, Name = "Skovområdet Nord", AuthorityId = 101, UsageType = (int)MainAreaUsageType.Grouping, ShapeWkt = "POINT (1 1)" },
                new MainAreaStructure { Id = 952, Name = "Skabelon", AuthorityId = 101, UsageType = (int)MainAreaUsageType.Template },
                new MainAreaStructure { Id = 953, Name = "Naboens", AuthorityId = 102, UsageType = (int)MainAreaUsageType.Grouping }
            });

            // Query(101) returns both areas of authority 101 whatever their usage type. The sort
            // keeps the check independent of the returned order.
            Assert.Equal(new[] { 951, 952 }, mainAreas.Query(101).Select(m => m.Id).OrderBy(i => i));
            Assert.Equal("Skovområdet Nord", mainAreas.GetBy(951).Name);
            // The id-text list is expected sorted by text: "Skabelon" before "Skovområdet Nord".
            Assert.Equal(new[] { "Skabelon", "Skovområdet Nord" }, mainAreas.GetIdTextsByAuthorityId(101).Select(m => m.Text));
            // Asking for Delomrade usage is expected to return 951, which is stored as Grouping,
            // and to leave out template 952.
            Assert.Equal(new[] { 951 }, mainAreas.GetUserCollectionIdTexts(MainAreaUsageType.Delomrade, 101).Select(m => m.Id));

            mainAreas.DeleteById(952);
            // After DeleteById, GetBy of that id yields null rather than throwing.
            Assert.Null(mainAreas.GetBy(952));
        }

        [Fact]
        public void PlaceSearch_MatchesKeywordProgramAndGeometryType_UpToTheMaximum()
        {
            var locations = _store.Get<ILocationRepository>();
            // Builds one place from its id. The point's x and the day of UpdatedAt (id % 10 + 1)
            // both come from the id, and ActivityId is the lifted product program * 100, which is
            // null when program is null.
            Func<int, string, int, int?, LocationDto> place = (id, name, geom, program) => new LocationDto
            {
                Id = id, ObjectId = Guid.NewGuid(), Name = name, GeomType = geom, ProgramId = program, ActivityId = program * 100, ShapeWkt = "POINT (" + id + " 0)",
                SRId = 25832, UpdatedAt = new DateTime(2027, 3, id % 10 + 1)
            };
            locations.InsertBulk(new List<LocationDto> { place(6001, "Kærmosen", (int)GeomType.Shape, 11), place(6002, "Kærgården", (int)GeomType.Point, 11) });
            // Id 6002 is inserted again under a new name. The searches below see only "Kærgården
            // Syd", so a repeated id replaces the earlier row instead of adding a second one.
            locations.InsertBulk(new List<LocationDto> { place(6003, "Kærvej", (int)GeomType.Line, 12), place(6002, "Kærgården Syd", (int)GeomType.Point, 11) });
            var manager = _store.Get<StedMetadataManager>();

            // The keyword "kær" matches "Kær..." and also the seeded "Gadekæret", so matching
            // ignores case and looks anywhere in the name. Hits are ordered by name.
            Assert.Equal(new[] { "Gadekæret", "Kærgården Syd", "Kærmosen", "Kærvej" }, manager.Search(50, "kær", null, null).Select(s => s.Name));
            // Program 11 keeps only places 6001 and 6002. Kærvej belongs to program 12 and is
            // dropped.
            Assert.Equal(new[] { "Kærgården Syd", "Kærmosen" }, manager.Search(50, "Kær", 11, null).Select(s => s.Name));
            // Only point and line geometries pass, so Kærmosen, a shape, is left out.
            var points = manager.Search(50, "Kær", null, new List<int> { (int)GeomType.Point, (int)GeomType.Line });
            Assert.Equal(new[] { "Gadekæret", "Kærgården Syd", "Kærvej" }, points.Select(s => s.Name));
            // Index 1 of the sorted hits is "Kærgården Syd" (id 6002, program 11), so ActivityId
            // is 11 * 100 = 1100 and the shape is POINT (6002 0).
            var point = points.ElementAt(1);
            Assert.Equal(1100, point.ActivityId);
            Assert.Equal("POINT (6002 0)", point.ShapeWkt);
            // maxItems caps the hits, here to 1 of the 4 matches.
            Assert.Single(manager.Search(1, "Kær", null, null));
            // The days are 6001 → 2, 6002 → 3 and 6003 → 4, so the latest UpdatedAt is that of
            // 6003.
            Assert.Equal(new DateTime(2027, 3, 4), locations.GetLastUpdatedAt());
        }

        [Fact]
        public void OfflineMapAreas_AreSavedWithTheirStatePerMapType_AndDeleted()
        {
            var areas = _store.Get<IOfflineMapAreaRepository>();
            // The table is created before the first Update, and creating it again would be
            // harmless.
            areas.CreateIfNotExists();
            var chosen = new List<OfflineMapArea>
            {
                new OfflineMapArea { Id = 1, Type = OfflineMapType.Tile1km, MinX = 550000, MinY = 6200000, MaxX = 551000, MaxY = 6201000, IsNew = true },
                new OfflineMapArea { Id = 2, Type = OfflineMapType.Tile1km, MinX = 551000, MinY = 6200000, MaxX = 552000, MaxY = 6201000, IsNew = true }
            };
            // The first Update stores both areas as new. The second, with the same ids but changed
            // flags, is expected to update them in place, since GetList then returns each area
            // once with its new flags.
            areas.Update(chosen);
            chosen[0].Completed = true;
            chosen[0].IsNew = false;
            chosen[1].Deleted = true;
            areas.Update(chosen);

            var stored = areas.GetList(OfflineMapType.Tile1km).OrderBy(a => a.Id).ToList();
            Assert.True(stored[0].Completed && !stored[0].IsNew);
            Assert.Equal(551000, stored[0].MaxX);
            Assert.True(stored[1].Deleted);
            // Areas are kept per map type, so another type sees none of the 1 km tiles.
            Assert.Empty(areas.GetList(OfflineMapType.Tile250m));

            // Only areas flagged Deleted are removed, which leaves area 1.
            areas.DeleteAreas(areas.GetAll().Where(a => a.Deleted).ToList());
            Assert.Equal(new[] { 1 }, areas.GetAll().Select(a => a.Id));
        }

        [Fact]
        public void UserSettings_KeepTheLastWorkingLocationsPerActivity()
        {
            var settings = _store.Get<IUserSettingsRepository>();
            var activity = Guid.NewGuid();
            settings.Save(new List<UserSettings> { new UserSettings { MapEditorGeometryColor = "#FF0000", MapEditorLastWorkingLocations = { { activity, "POINT (1 2)" } } } });
            // The second save, with the same activity key, is expected to replace the first. So
            // GetAll holds one row with the newer colour and location.
            settings.Save(new List<UserSettings> { new UserSettings { MapEditorGeometryColor = "#00FF00", MapEditorLastWorkingLocations = { { activity, "POINT (3 4)" } } } });

            var saved = settings.GetAll().Single();
            Assert.Equal("#00FF00", saved.MapEditorGeometryColor);
            Assert.Equal("POINT (3 4)", saved.MapEditorLastWorkingLocations[activity]);
        }

        [Fact]
        public void AuthoritiesAndRegions_GiveTheSearchListsAndTheMapSearchBorders()
        {
            // Adds a region of authority 102 so that Query(Area, 102) has exactly one hit.
            _store.Sql("INSERT INTO Region VALUES(902, 'Nabokommune område', 3, 102, 'POLYGON ((0 0, 1 0, 1 1, 0 0))')");
            var authorities = _store.Get<IAuthorityRepository>();
            var regions = _store.Get<IRegionRepository>();

            // Only the signed-in user's own authority, 101, is expected to be writable.
            Assert.Equal(new[] { 101 }, authorities.GetWritableAccessList().Select(a => a.Id));
            // The border authorities come back sorted by text.
            Assert.Equal(new[] { "Nabokommune", "Testkommune" }, authorities.GetMainAreaBorderAuthorityIdTexts().Select(a => a.Text));
            Assert.Equal(902, regions.Query(RegionType.Area, 102).Single().Id);
            Assert.Equal(903, regions.GetSingle(RegionType.Area, 101).Id);
            Assert.Equal("Region Test", regions.GetIdTextsByType(RegionType.Sogn).Single().Text);
            // Both known ids are found by the list lookup.
            Assert.Equal(2, authorities.GetBy(new List<int> { 101, 102 }).Count);
        }

        [Fact]
        public void Inventors_SplitIntoTheAuthoritysOwnAndOtherAuthoritiesPersons()
        {
            var inventors = _store.Get<IInventorRepository>();
            // Adds inventor 503 of authority 102 for person 9001. Through that person, inventor
            // 500 of authority 101 becomes linked to authority 102.
            inventors.InsertOrReplace(new List<InventorStructure> { new InventorStructure { Identifier = 503, PersonId = 9001, AuthorityId = 102, FirstName = "Lise", LastName = "Feltbiolog" } });

            // GetOwners lists the inventors of authority 101 only.
            Assert.Equal(new[] { 500, 501 }, inventors.GetOwners(101).Select(i => i.Identifier).OrderBy(i => i));
            Assert.Equal("Lise Feltbiolog", inventors.GetBy(500, 101).DisplayName);
            // The lookup is scoped by authority, so inventor 500 is not found under 102.
            Assert.Null(inventors.GetBy(500, 102));
            // Gives the other authorities where person 9001 is registered, leaving out the owner
            // 101. Person 9002 has none.
            Assert.Equal(new[] { 102 }, inventors.GetOtherAuthorityIdsByPersonId(9001, 101));
            Assert.Empty(inventors.GetOtherAuthorityIdsByPersonId(9002, 101));
            // Of the given persons' entries, only 502 is expected outside authority 101.
            Assert.Equal(new[] { 502 }, inventors.GetOthers(new List<int> { 9001, 9002 }, 101).Select(i => i.Identifier));
            Assert.Equal(new[] { 500, 503 }, inventors.GetByPersonId(9001).Select(i => i.Identifier).OrderBy(i => i));
        }
    }
}
