/*
 * Registers three groups of components, each under its default interfaces. Every type whose name
 * ends in "ViewModel" in the assembly holding MainWindowViewModel is registered as transient. The
 * dialog service is registered as a singleton. Every type whose name ends in "Manager" in the
 * assembly holding VbvTriggerManager is also registered as a singleton.
 */
namespace Peltezo.Naturdata.Client.Installers
{
    #region

    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.SubSystems.Configuration;
    using Castle.Windsor;

    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.ViewModels;

    #endregion

    public class ViewModelServiceInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(AllTypes.FromAssemblyContaining<MainWindowViewModel>()
                .Where(x => x.Name.EndsWith("ViewModel"))
                .WithService.DefaultInterfaces()
                .LifestyleTransient());

            container.Register(Component.For<IDialogService>()
                .ImplementedBy<DialogService>()
                .LifestyleSingleton());

            // Managers are singletons while view models are transient, so any state held in a
            // manager is shared by every view model that depends on it.
            container.Register(AllTypes.FromAssemblyContaining<VbvTriggerManager>()
                .Where(x => x.Name.EndsWith("Manager"))
                .WithService.DefaultInterfaces()
                .LifestyleSingleton());
        }
    }
}
