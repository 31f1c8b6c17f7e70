/*
 * Registers the client's application services, search view model, logger, geometry, location and
 * offline map services with Windsor, mixing transient and singleton lifestyles. It then resolves
 * the geometry service once, so that service is built while installation runs.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.AutoMapperRegistration;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Infrastructure.Maps;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain.Services;
using log4net;

namespace Peltezo.Naturdata.Client.Installers
{
    public class ClientServiceInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<IMetadata>().ImplementedBy<Metadata>().LifeStyle.Transient);
            // A registration with no lifestyle call takes Windsor's default, singleton, so one
            // shared instance serves every consumer here and on the other lines without a
            // lifestyle.
            container.Register(Component.For<IRequestSecurityToken>().ImplementedBy<RequestSecurityToken>());
            container.Register(Component.For<IActivityService>().ImplementedBy<ActivityService>().LifeStyle.Transient);
            container.Register(Component.For<IActivityCommitmentService>().ImplementedBy<ActivityCommitmentService>().LifeStyle.Transient);
            container.Register(Component.For<IImportExportActivityService>().ImplementedBy<ImportExportActivityService>());
            // Registered as its own concrete type, so consumers depend on the class itself and
            // share one instance.
            container.Register(Component.For<ActivityStatusChecker>().ImplementedBy<ActivityStatusChecker>().LifestyleSingleton());
            container.Register(Component.For<IStartupRunner>().ImplementedBy<StartupRunner>());
            container.Register(Component.For<ISearchActivityCriteriaViewModel>().ImplementedBy<SearchActivityCriteriaViewModel>().LifeStyle.Transient);
            // Under the default singleton lifestyle the factory runs once, so every consumer gets
            // the logger that Logger.Current returned at the first resolve.
            container.Register(Component.For<ILog>().UsingFactoryMethod(() => Logger.Current));

            container.Register(Component.For<IGeometryService>().ImplementedBy<GeometryService>());
            container.Register(Component.For<ILocationService>().ImplementedBy<LocationService>());
            container.Register(Component.For<OfflineMapWorker>().LifeStyle.Singleton);

            // Resolving here creates the geometry service and its dependencies at installation
            // time, so a failure to construct it shows up now rather than on first use.
            container.Resolve<IGeometryService>();
        }
    }
}
