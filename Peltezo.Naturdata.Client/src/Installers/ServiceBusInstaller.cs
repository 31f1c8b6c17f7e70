/*
 * Registers InMemoryBus as the one shared ICommandSender. Every component that sends commands
 * through that interface uses the same in-memory bus instance for as long as the container lives.
 */
namespace Peltezo.Naturdata.Client.Installers
{
    #region

    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.SubSystems.Configuration;
    using Castle.Windsor;

    using Peltezo.Naturdata.Domain.CommandBus;

    #endregion

    public class ServiceBusInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(
                Component.For<ICommandSender>()
                    .ImplementedBy<InMemoryBus>()
                    .LifeStyle.Singleton);
        }
    }
}
