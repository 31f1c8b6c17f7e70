/*
 * Registers the Entity Framework unit of work as the IUnitOfWork singleton. When installed in a
 * child container, each child has its own unit of work.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Domain.Infrastructure;
using Peltezo.Naturdata.SqlDataAccess;

namespace Peltezo.Naturdata.Client.Installers.ChildContainer
{
    public class UnitOfWorkInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<IUnitOfWork>().ImplementedBy<EntityFrameworkUnitOfWork>()
                .LifeStyle.Singleton);
        }
    }
}
