/*
 * Scans the assembly containing ActivityCommitTask for types whose names end in "Task". It skips
 * any type that implements an interface whose name starts with "IProxyTask" and registers the rest
 * as transient services under their default interfaces. For example, a type named FooTask is
 * registered under an interface named IFooTask.
 */
namespace Peltezo.Naturdata.Client.Installers
{
    #region

    using System.Linq;

    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.SubSystems.Configuration;
    using Castle.Windsor;

    using Peltezo.Naturdata.NaturDbService13Proxy;

    #endregion

    /// <summary>
    ///     Finds and registers all proxytasks with configured lifestyle
    /// </summary>
    public class ProxyTaskInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(AllTypes.FromAssemblyContaining<ActivityCommitTask>()
                .Where(x => x.Name.EndsWith("Task"))
                .Unless(x => x.GetInterfaces().Any(c => c.Name.StartsWith("IProxyTask")))
                .WithService.DefaultInterfaces()
                .LifestyleTransient());
        }
    }
}
