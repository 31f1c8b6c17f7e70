/*
 * Registers the metadata side of the client: a JSON file registry, every Manager class found by
 * naming convention, the current user service and one repository per metadata kind. All
 * repositories are singletons except the client metadata repository, which is transient. Each
 * singleton is therefore shared by all its consumers for the container's lifetime, and any state
 * it holds lives that long.
 */
using System;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Metadata.FileStorage;
using Peltezo.Naturdata.MetadataRepository;
using Peltezo.Naturdata.MetadataRepository.FileStorage;

namespace Peltezo.Naturdata.Client.Installers
{
    public class MetadataRepositoryInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // No lifestyle is given, so Windsor's default singleton applies and one
            // JsonFileRegistry is shared.
            container.Register(Component
                .For<IFileRegistry>()
                .ImplementedBy<JsonFileRegistry>());

            // Any type in the metadata repository assembly whose name ends in Manager is picked
            // up, so adding or renaming a class with that suffix changes what gets registered.
            // Each resolve creates a new instance, exposed through the interfaces whose names
            // match the class name.
            container.Register(AllTypes.FromAssemblyContaining<StedMetadataManager>()
                .Where(x => x.Name.EndsWith("Manager"))
                .WithService.DefaultInterfaces().LifestyleTransient());

            // CurrentUserService also falls under the default singleton lifestyle, so every
            // component depending on ICurrentUser sees the same instance.
            container.Register(Component.For<ICurrentUser>().ImplementedBy<CurrentUserService>());

            // Unlike the repositories below, this one is transient, so each consumer gets its own
            // instance.
            container.Register(Component.For<IClientMetadataRepository>().ImplementedBy<ClientMetadataRepository>().LifestyleTransient());
            // From here on each repository is a singleton: the first resolve creates it, and every
            // later consumer receives that same object.
            container.Register(Component.For<IActionRoleRepository>().ImplementedBy<ActionRoleRepository>().LifestyleSingleton());
            container.Register(Component.For<IActivityDefinitionRepository>().ImplementedBy<ActivityDefinitionRepository>().LifestyleSingleton());
            container.Register(Component.For<IAuthorityRepository>().ImplementedBy<AuthorityRepository>().LifestyleSingleton());
            container.Register(Component.For<ICodeListRepository>().ImplementedBy<CodeListRepository>().LifestyleSingleton());
            container.Register(Component.For<IInventorRepository>().ImplementedBy<InventorRepository>().LifestyleSingleton());
            container.Register(Component.For<ILocationRepository>().ImplementedBy<LocationRepository>().LifestyleSingleton());
            container.Register(Component.For<IMainAreaRepository>().ImplementedBy<MainAreaRepository>().LifestyleSingleton());
            container.Register(Component.For<IRegionRepository>().ImplementedBy<RegionRepository>().LifestyleSingleton());
            container.Register(Component.For<INatureTypeRepository>().ImplementedBy<NatureTypeRepository>().LifestyleSingleton());
            container.Register(Component.For<IProgramRepository>().ImplementedBy<ProgramRepository>().LifestyleSingleton());
            container.Register(Component.For<IPurposeRepository>().ImplementedBy<PurposeRepository>().LifestyleSingleton());
            container.Register(Component.For<ISpeciesRepository>().ImplementedBy<SpeciesRepository>().LifestyleSingleton());
            container.Register(Component.For<IStatusRepository>().ImplementedBy<StatusRepository>().LifestyleSingleton());
            container.Register(Component.For<ITaxonomyRepository>().ImplementedBy<TaxonomyRepository>().LifestyleSingleton());
            container.Register(Component.For<IVisibleByStatusRepository>().ImplementedBy<VisibleByStatusRepository>().LifestyleSingleton());
            container.Register(Component.For<IVisibleByValueRepository>().ImplementedBy<VisibleByValueRepository>().LifestyleSingleton());
			container.Register(Component.For<IOfflineMapAreaRepository>().ImplementedBy<OfflineMapAreaRepository>().LifestyleSingleton());
            container.Register(Component.For<IUserSettingsRepository>().ImplementedBy<UserSettingsRepository>().LifestyleSingleton());
            
        }
    }
}
