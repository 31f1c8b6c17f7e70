/*
 * Registers as transient components all classes in the SQL data access assembly whose names end in
 * ReadModelFacade.
 */
using System;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.SqlDataAccess;

namespace Peltezo.Naturdata.Client.Installers
{
    public class DomainFacadeInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // The ordinal suffix match is case-sensitive, and FirstInterface exposes each facade
            // only through the first interface Windsor finds on it, so callers must depend on that
            // interface.
            container.Register(AllTypes.FromAssemblyContaining<ActivityReadModelFacade>()
                                .Where(t => t.Name.EndsWith("ReadModelFacade", StringComparison.Ordinal))
                                .WithService.FirstInterface()
                                .Configure(reg => reg.LifeStyle.Is(Castle.Core.LifestyleType.Transient)));
        }
    }
}
