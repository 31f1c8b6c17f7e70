/*
 * Tests the metadata download from the shared NaturDb server fixture. The download helper seeds
 * the client metadata table with the default list, filters the store's index, and runs one task
 * per list. The tests then check the downloaded data and the versions recorded for each list. They
 * also check that a list that fails keeps no version.
 */
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Metadata.FileStorage;
using Peltezo.Naturdata.MetadataRepository;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Metadata
{
    /// <summary>
    /// MetadataIndex.json from the metadata store → MetadataTasksBuilder → one metadata task per list → repository →
    /// the user's SQLite file, with the version of each list recorded once it has downloaded.
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class MetadataDownloadTests
    {
        /// <summary>
        /// Seeds the client metadata rows before the tasks run, keeps only the named index entries
        /// when names are given, and returns the task statuses in order.
        /// </summary>
        private static ProcessStatus[] Download(MetadataStore store, params string[] names)
        {
            var clientMetadata = store.Get<IClientMetadataRepository>();
            clientMetadata.CreateIfNotExists();
            clientMetadata.Insert(RequiredParameter.GetDefaultMetadataList());
            var index = store.Get<IFileRegistry>().GetListFromStorage<ClientMetadata>("MetadataIndex.json").Where(m => names.Length == 0 || names.Contains(m.ObjectName));
            return MetadataTasksBuilder.BuildTaskList(store.Container, index).Select(t => t.Execute().Status).ToArray();
        }

        [Fact]
        public void Download_FillsEveryListIntoTheUsersDatabase_AndRecordsTheStoresVersions()
        {
            using (var store = new MetadataStore())
            {
                var statuses = Download(store);

                // The full index yields sixteen tasks, and every one has to succeed.
                Assert.Equal(16, statuses.Length);
                Assert.All(statuses, s => Assert.Equal(ProcessStatus.Succeeded, s));
                Assert.True(File.Exists(Path.Combine(store.Folder, "Metadata.db")));
                Assert.Equal(new[] { 10, 11, 14, 15 }, store.Get<IProgramRepository>().GetAll().Select(p => p.Identifier).OrderBy(i => i));
                Assert.Equal(4, store.Get<ISpeciesRepository>().GetAll().Count);
                Assert.Equal("Vandhuller", store.Get<IActivityDefinitionRepository>().GetBy(11).ProgramName);
                Assert.Equal(new[] { 301, 302, 303, 304 }, store.Get<ICodeListRepository>().GetByCodeListId(300).Select(c => c.Id));
                Assert.Equal("LF", store.Get<IInventorRepository>().GetBy(500, 101).Alias);
                Assert.Equal("Kladde", store.Get<IStatusRepository>().GetBy(20).Name);
                Assert.Single(store.Get<IMainAreaRepository>().Query(101));
                Assert.Equal(7, store.Get<StedMetadataManager>().Search(50, "", null, null).Count());

                var index = store.Get<IFileRegistry>().GetListFromStorage<ClientMetadata>("MetadataIndex.json");
                var clientMetadata = store.Get<IClientMetadataRepository>();
                Assert.Equal(RequiredParameter.GetDefaultMetadataList().Select(m => m.ObjectName).OrderBy(n => n), clientMetadata.GetExistingMetadatas().OrderBy(n => n));
                var species = index.Single(m => m.ObjectName == "Species");
                Assert.Equal(species.BuiltVersion, clientMetadata.GetBy("Species").BuiltVersion);
                Assert.Equal(species.ChangedDateTime, clientMetadata.GetBy("Species").ChangedDateTime);
                // The index itself gets no version from the download; only FetchDataFromServer
                // records it.
                Assert.Null(clientMetadata.GetBy("MetadataIndex"));

                clientMetadata.FetchDataFromServer();
                Assert.Equal(index.Single(m => m.ObjectName == "MetadataIndex").BuiltVersion, clientMetadata.GetBy("MetadataIndex").BuiltVersion);
            }
        }

        [Fact]
        public void AListThatFailsToDownload_KeepsNoVersion_SoTheNextStartFetchesItAgain()
        {
            using (var broken = new MetadataStore())
            {
                // A directory named Metadata.db in the broken store's folder blocks the database
                // file that would be created there.
                Directory.CreateDirectory(Path.Combine(broken.Folder, "Metadata.db"));
                // Registers a program repository bound to the broken store, so the Programs task
                // writes to the blocked database.
                using (var store = new MetadataStore(c => c.Register(Component.For<IProgramRepository>().Instance(new ProgramRepository(broken)).Named("broken"))))
                {
                    Assert.Equal(new[] { ProcessStatus.Failed, ProcessStatus.Succeeded }, Download(store, "Programs", "Codes"));

                    var clientMetadata = store.Get<IClientMetadataRepository>();
                    // Only Codes recorded a version, so Programs will be fetched again on the next
                    // start.
                    Assert.Equal(new[] { "Codes" }, clientMetadata.GetExistingMetadatas());
                    Assert.Null(clientMetadata.GetBy("Programs").LastBuiltDateTime);
                    // The failed list keeps its row with no LastBuiltDateTime, and all sixteen
                    // default rows remain.
                    Assert.Equal(16, clientMetadata.GetAll().Count);
                }
            }
        }
    }
}
