/*
 * Keeps the application's single Windsor container in a static field. Initialize must run first:
 * it builds the container, enables collection and list dependencies and runs the base installers
 * in the listed order. InstallComponentDependingOnDataLocation then adds the object-context and
 * child-container components and runs whatever IObjectMapperRegistration the installers
 * registered.
 */
using System;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Installers;
using Peltezo.Naturdata.Client.Installers.ChildContainer;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Peltezo.Naturdata.SqlDataAccess;
using Castle.MicroKernel.Registration;
using log4net;

namespace Peltezo.Naturdata.Client.Infrastructure.IoC
{
    public static class Container
    {
        private static IWindsorContainer _container;

        public static void Initialize()
        {
            // A second call throws rather than replace a container that other code may already
            // hold through Current.
            if (_container != null)
            {
                throw new InvalidOperationException("Container has been initialize.");
            }

            _container = new WindsorContainer();
            // With allowEmptyCollections false, a dependency on a collection that has no
            // registered components is not met with an empty collection.
            _container.Kernel.Resolver.AddSubResolver(new CollectionResolver(_container.Kernel, false));
            _container.Kernel.Resolver.AddSubResolver(new ListResolver(_container.Kernel));

            // Lets components take the container itself as a constructor dependency.
            _container.Register(Component.For<IWindsorContainer>().Instance(_container).LifeStyle.Singleton);

            _container.Install(new PrismInstaller(), new ServiceBusInstaller(), new ClientServiceInstaller(),
                new ViewModelServiceInstaller(), new ProxyTaskInstaller(), new DomainFacadeInstaller(),
                new ObjectMapperInstaller(), new ProxyTasksInstaller(), new MetadataRepositoryInstaller(),
                new IdentityProviderListRepositoryInstaller(), new ActionActivityHandlerInstaller());

        }

        public static IWindsorContainer Current
        {
            get { return _container; }
        }

        public static void InstallComponentDependingOnDataLocation()
        {
            // Calling this before Initialize fails, because _container is still null.
            _container.Install(new ObjectContextFactoryInstaller(), new ChildContainerInstaller());
            _container.Resolve<IObjectMapperRegistration>().Register();
        }

    }
}
