using System;
using System.IO;
using System.Linq;
using log4net;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.DomainEvents;
using Peltezo.Naturdata.Domain.Infrastructure.Interfaces;
using Peltezo.Naturdata.NaturDbService13Proxy;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// The client's start for one signed-in user, as App and the user selection run it (the WPF parts left out): data folders,
    /// the container with every installer (Bootstrapper.Initialize without the Win32 message-box hook), the user session (StartupUserSessionTask), the database check and the metadata
    /// download StartupRunner hands to its Worker, run here directly through ScenarioImpl.
    /// </summary>
    public static class ClientSession
    {
        public static readonly ILog Log = LogManager.GetLogger(typeof(ClientSession));
        private static readonly Lazy<UserMetadata> Session = new Lazy<UserMetadata>(Start);

        public static UserMetadata User { get { return Session.Value; } }

        public static ProcessStatus MetadataDownload { get; private set; }

        public static UserMetadata NewUser(string name)
        {
            var key = Guid.NewGuid().ToString();
            return new UserMetadata
            {
                CommonName = name, Mail = key + "@localhost", MunicipalityID = 101, MunicipalityName = "Testkommune",
                Roles = { "miljoe_natur_naturdata_sagsbehandler" }, UniqueAccountKey = key, Path = AppConfigManager.Instance.CreateFolderForUser(key)
            };
        }

        private static UserMetadata Start()
        {
            AppConfigManager.Instance.Initialize();
            Directory.CreateDirectory(Path.Combine(ConfigurationHelper.ExecutionPath, "gdal-data"));
            Container.Initialize();
            DomainEventPublisher.SetDefaultPublisher(new DomainEventPublisher(Container.Current));

            var user = NewUser("Karen Testbruger");
            ApplicationContext.Current.SaveUserMetadata(user);
            new StartupUserSessionTask(user, false).Execute();
            new ChangeScriptManager(Log).DetectAndRun();

            var metadata = Container.Current.Resolve<IMetadata>();
            var stored = metadata.GetMetadatasFromStorage().ToList();
            var outOfDate = metadata.FindOutOfDateOrMissedMetadatas(stored, false).ToList();
            MetadataDownload = new ScenarioImpl("Hent manglende metadata", MetadataTasksBuilder.BuildTaskList(Container.Current, outOfDate).ToList())
                .ExecuteRegisteredTasks(new WaitDialogModel());
            metadata.UpdateIndex(stored.FirstOrDefault(p => p.ObjectName == "MetadataIndex"));
            return user;
        }
    }
}
