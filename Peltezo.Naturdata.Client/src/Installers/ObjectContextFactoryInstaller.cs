/*
 * Registers the SQL object context factory and the message and commit history repositories, each
 * marked to override an earlier registration of the same component.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.SqlDataAccess;


namespace Peltezo.Naturdata.Client.Installers
{
    public class ObjectContextFactoryInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // The factory is transient, so the connection string is rebuilt from app configuration
            // each time one is resolved.
            container.Register(Component.For<SqlObjectContextFactory>()
                                         .UsingFactoryMethod(() => new SqlObjectContextFactory(AppConfigManager.Instance.BuildConnectionString()))
                                         .LifestyleTransient().OverridesExistingRegistration());

            // OverridesExistingRegistration lets these registrations replace earlier ones of the
            // same component instead of failing as duplicates.
            container.Register(Component.For<IMessageRepository>().ImplementedBy<MessageRepository>().LifestyleTransient().OverridesExistingRegistration());
            container.Register(Component.For<IActivityCommitHistoryRepository>().ImplementedBy<ActivityCommitHistoryRepository>().LifestyleSingleton().OverridesExistingRegistration());
            container.Register(Component.For<IActivityCommitHistoryReadRepository>().ImplementedBy<ActivityCommitHistoryReadRepository>().LifestyleSingleton().OverridesExistingRegistration());
        }
        
    }
}
