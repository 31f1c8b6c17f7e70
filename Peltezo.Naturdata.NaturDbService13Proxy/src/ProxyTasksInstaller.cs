using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Registers every IProxyTask&lt;,&gt; implementation in this assembly as transient, so each
    /// Resolve gives a new task and its settings such as FreshDownload are not shared.
    /// </summary>
    public class ProxyTasksInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // WithService.Base exposes each task under its IProxyTask<,> interface, which is the
            // type MetadataTasksBuilder resolves.
            container.Register(
                AllTypes.FromAssemblyContaining<GetProgramListTask>()
                    .BasedOn(typeof(IProxyTask<,>))
                    .WithService.Base()
                    .LifestyleTransient()
                );
        }
    }
}
