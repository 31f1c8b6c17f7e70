/*
 * Registers IChildContainer with a transient factory that builds a new Windsor container on each
 * resolution, parented to the main container. Repositories, command handlers and the unit of work
 * are installed as singletons inside each child, so each child holds its own instances. Services
 * that the child does not register are looked up in the parent.
 */
using Castle.Windsor;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Domain.Kernel;

namespace Peltezo.Naturdata.Client.Installers.ChildContainer
{
    using Castle.MicroKernel;
    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.Resolvers.SpecializedResolvers;
    using Castle.MicroKernel.SubSystems.Configuration;

    public class ChildContainerInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            //kernel child
            container.Register(Component
                .For<IChildContainer>()
                .UsingFactoryMethod<ActivatorContainer>(k =>
                {
                    WindsorContainer childContainer = new WindsorContainer();
                    childContainer.Parent = container;
                    // These sub-resolvers let components in the child take list or collection
                    // dependencies on services.
                    childContainer.Kernel.Resolver.AddSubResolver(new ListResolver(childContainer.Kernel));
                    childContainer.Kernel.Resolver.AddSubResolver(new CollectionResolver(childContainer.Kernel));
                    childContainer.Install(new DomainRepositoryInstaller(),
                                           new CommandHandlersInstaller(),
                                           new UnitOfWorkInstaller());
                    return new ActivatorContainer(childContainer);
                })
                .OverridesExistingRegistration()
                .LifeStyle.Transient);
        }
    }
}
