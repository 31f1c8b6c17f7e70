using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using log4net;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Installers;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.DomainEvents;
using Peltezo.Naturdata.Domain.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.NaturDbService13Proxy;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// The client's start for one signed-in user, as App and the user selection run it, followed through the code where Mono
    /// can't load WPF: data folders, the container, the user session, the database check and the metadata download
    /// StartupRunner hands to its Worker, run here directly through ScenarioImpl.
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
            DataAccess.MonoEntitySchemas.Install();
            Directory.CreateDirectory(Path.Combine(ConfigurationHelper.ExecutionPath, "gdal-data"));
            // Container.Initialize, less the two installers that scan the client assembly (its WPF types don't load here)
            var container = new WindsorContainer();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, false));
            container.Kernel.Resolver.AddSubResolver(new ListResolver(container.Kernel));
            container.Register(Component.For<IWindsorContainer>().Instance(container));
            container.Install(new PrismInstaller(), new ServiceBusInstaller(), new ClientServiceInstaller(), new ProxyTaskInstaller(),
                new DomainFacadeInstaller(), new ObjectMapperInstaller(), new ProxyTasksInstaller(), new MetadataRepositoryInstaller(),
                new IdentityProviderListRepositoryInstaller());
            typeof(Container).GetField("_container", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, container);
            DomainEventPublisher.SetDefaultPublisher(new DomainEventPublisher(container));

            // the sign-in's result and StartupUserSessionTask's steps (the task also sets the WPF App's flag, which can't load here)
            var user = NewUser("Karen Testbruger");
            ApplicationContext.Current.SaveUserMetadata(user);
            ApplicationContext.Current.LoggedInUser.SetUserMetadata(user);
            AppConfigManager.Instance.GetDataLocationAndCreateIfNotExistsForLoggedInUser();
            Container.InstallComponentDependingOnDataLocation();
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
