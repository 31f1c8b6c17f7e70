/*
 * Registers with Windsor, as transient components, every type in the assembly holding
 * ActionActivityHandler whose name ends in ActivityHandler.
 */
using System;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Client.ActionHandlers;

namespace Peltezo.Naturdata.Client.Installers
{
    public class ActionActivityHandlerInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // DefaultInterfaces exposes each handler only through the interfaces whose names match
            // the class name, and each resolve yields a new instance.
            container.Register(AllTypes.FromAssemblyContaining<ActionActivityHandler>().Where(x => x.Name.EndsWith("ActivityHandler")).WithService.DefaultInterfaces().LifestyleTransient());
        }

       
    }
}
