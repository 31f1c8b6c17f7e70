/*
 * Registers each ICommandHandler implementation from the assembly containing
 * ActivityCommandHandlers as a singleton, under its interfaces. When installed in a child
 * container, each child gets its own handler instances.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Domain.CommandHandlers;
using Peltezo.Naturdata.Domain.Commands;

namespace Peltezo.Naturdata.Client.Installers.ChildContainer
{
    public class CommandHandlersInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(AllTypes.FromAssemblyContaining(typeof(ActivityCommandHandlers))
                               .BasedOn(typeof(ICommandHandler))
                               .WithService.FromInterface()
                               .Configure(c => c.LifeStyle.Is(Castle.Core.LifestyleType.Singleton)));
        }
    }
}
