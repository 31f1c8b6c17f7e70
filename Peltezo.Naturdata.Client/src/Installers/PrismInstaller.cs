/*
 * Registers Prism's event aggregator as a single shared instance. Every component that publishes
 * or subscribes through IEventAggregator therefore works with the same aggregator and sees the
 * same event objects.
 */
namespace Peltezo.Naturdata.Client.Installers
{
    #region

    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.SubSystems.Configuration;
    using Castle.Windsor;

    using Microsoft.Practices.Prism.Events;

    #endregion

    public class PrismInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<IEventAggregator>()
                .ImplementedBy<EventAggregator>()
                .LifestyleSingleton());
        }
    }
}
