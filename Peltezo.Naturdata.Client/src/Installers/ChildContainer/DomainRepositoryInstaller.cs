/*
 * Registers the SQL data access as singletons: a repository registry built from the configured
 * connection string, and explicit registrations for the activity, document, child activity and
 * commit-history repositories, several of them under more than one interface. Assembly scans then
 * register the remaining IRepository<> and ICanDeleteRepository<> implementations.
 */
using System;

using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.SqlDataAccess;

namespace Peltezo.Naturdata.Client.Installers.ChildContainer
{
    public class DomainRepositoryInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // The connection string is read when the registry is first resolved, not when this
            // installer runs.
            container.Register(
                Component.For<SqlRepositoryRegistry>()
                    .UsingFactoryMethod(() =>
                    new SqlRepositoryRegistry(Helpers.AppConfigManager.Instance.BuildConnectionString())).LifeStyle.
                    Singleton);

            container.Register(
                Component.For<IRepository<Activity> , ILocationAwareRepository<Activity>>()
                        .ImplementedBy<ActivityRepository>()
                        .LifeStyle.Singleton);

            container.Register(
                Component.For<IRepository<Document>, ICanDeleteRepository<Document>,IDocumentUpdateRepository>()
                        .ImplementedBy<DocumentRepository>().LifestyleSingleton());
            // 2013-07-06 29879 Add ChildActivity repos
            container.Register(
                Component.For<IRepository<ChildActivity>>().ImplementedBy<ChildActivityRepository>()
                         .LifestyleSingleton());

            // Types whose names end in ActivityRepository or DocumentRepository are skipped
            // because they are registered explicitly above; the suffix test also covers
            // ChildActivityRepository.
            container.Register(AllTypes.FromAssemblyContaining<ActivityRepository>()
                                       .BasedOn(typeof(IRepository<>))
                                       .Unless(x => x.Name.EndsWith("ActivityRepository") ||
                                                    x.Name.EndsWith("DocumentRepository"))
                                       .WithService.Base()
                                       .LifestyleSingleton());

            // Each ICanDeleteRepository<> implementation is registered under its closed base
            // interface.
            container.Register(AllTypes.FromAssemblyContaining<DocumentRepository>()
                                       .BasedOn(typeof(ICanDeleteRepository<>))
                                       .WithService.Base().LifestyleSingleton());
            //Activity History registration
            container.Register(
                Component.For<IActivityCommitHistoryRepository>().ImplementedBy<ActivityCommitHistoryRepository>().
                    LifestyleSingleton());
        }
    }
}
