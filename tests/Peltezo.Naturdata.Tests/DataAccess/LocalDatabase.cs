/*
 * Builds a throwaway SQLite file in the temp folder from the client's schema script and wires a
 * Windsor container over it, so commands and read models run against a real file. The constructor
 * first runs the script, then registers the bus, definitions, factories and facades in the root
 * container. It also registers an IChildContainer factory that builds a new child, with singleton
 * repositories and the command handlers, on each resolve. Count queries the file directly, outside
 * the container. Dispose disposes the container, clears SQLite's connection pools and deletes the
 * file.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Installers;
using Peltezo.Naturdata.Client.Installers.ChildContainer;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Kernel;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.SqlDataAccess;
using Peltezo.Naturdata.Tests.Domain;

namespace Peltezo.Naturdata.Tests.DataAccess
{
    /// <summary>
    /// A fresh SQLite file made from the NaturData.sql the client ships (Resources/Db), and a container joined as the client joins its command bus:
    /// InMemoryBus, a child container per batch with the client's CommandHandlersInstaller and UnitOfWorkInstaller and the
    /// repositories of its DomainRepositoryInstaller (which reads the connection string of the signed-in user, so it is
    /// repeated here for this file), the read models of DomainFacadeInstaller and the services of ObjectContextFactoryInstaller.
    /// Metadata: ActivityWorld's definition (program 100, every kind of registration).
    /// </summary>
    internal sealed class LocalDatabase : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives every LocalDatabase its own file, so tests never share
        /// rows.
        /// </summary>
        public readonly string File = Path.Combine(Path.GetTempPath(), "naturdata-" + Guid.NewGuid().ToString("N") + ".db");
        public readonly WindsorContainer Container = new WindsorContainer();
        public readonly ActivityWorld World = new ActivityWorld();
        /// <summary>
        /// BinaryGUID=True makes System.Data.SQLite store Guid values as 16-byte blobs. The same
        /// string is used for the schema, every factory below and Count, so all of them read ids
        /// the same way.
        /// </summary>
        public string ConnectionString { get { return "data source=\"" + File + "\";Version=3;BinaryGUID=True"; } }

        public LocalDatabase()
        {
            // Opening the connection creates the empty file, and the whole schema script is sent
            // as one command.
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Db", "NaturData.sql"));
                    command.ExecuteNonQuery();
                }
            }
            // Copied to a local so the factory lambdas below capture the string itself.
            var cs = ConnectionString;
            // The container registers itself, so components that ask for IWindsorContainer get
            // this one.
            Container.Register(Component.For<IWindsorContainer>().Instance(Container));
            Container.Register(Component.For<ICommandSender>().ImplementedBy<InMemoryBus>());
            Container.Register(Component.For<IActivityDefinitionRepository>().Instance(new Definitions(World.Definition)));
            Container.Register(Component.For<IVisibleByValueRepository>().Instance(World.Vbv));
            // Transient: each resolve creates a new object context factory on this file.
            Container.Register(Component.For<SqlObjectContextFactory>().UsingFactoryMethod(() => new SqlObjectContextFactory(cs)).LifestyleTransient());
            Container.Register(Component.For<IMessageRepository>().ImplementedBy<MessageRepository>().LifestyleTransient());
            Container.Register(Component.For<IActivityCommitHistoryRepository>().ImplementedBy<ActivityCommitHistoryRepository>());
            Container.Register(Component.For<IActivityCommitHistoryReadRepository>().ImplementedBy<ActivityCommitHistoryReadRepository>());
            Container.Install(new DomainFacadeInstaller());
            // Each resolve of IChildContainer builds a new child whose parent is the root. Its
            // singleton repositories therefore live only as long as that child, and each batch
            // gets its own set.
            Container.Register(Component.For<IChildContainer>().UsingFactoryMethod(k =>
            {
                var child = new WindsorContainer { Parent = Container };
                // The list and collection resolvers let components in the child take every
                // registered implementation of a service as a list or collection.
                child.Kernel.Resolver.AddSubResolver(new ListResolver(child.Kernel));
                child.Kernel.Resolver.AddSubResolver(new CollectionResolver(child.Kernel));
                child.Register(Component.For<SqlRepositoryRegistry>().UsingFactoryMethod(() => new SqlRepositoryRegistry(cs)).LifeStyle.Singleton);
                child.Register(Component.For<IRepository<Activity>, ILocationAwareRepository<Activity>>().ImplementedBy<ActivityRepository>().LifeStyle.Singleton);
                child.Register(Component.For<IRepository<Document>, ICanDeleteRepository<Document>, IDocumentUpdateRepository>().ImplementedBy<DocumentRepository>().LifestyleSingleton());
                child.Register(Component.For<IRepository<ChildActivity>>().ImplementedBy<ChildActivityRepository>().LifestyleSingleton());
                // The activity and document repositories are left out of the scan because they are
                // registered above with several services, and registering the same type again
                // would clash.
                child.Register(AllTypes.FromAssemblyContaining<ActivityRepository>().BasedOn(typeof(IRepository<>))
                                       .Unless(x => x.Name.EndsWith("ActivityRepository") || x.Name.EndsWith("DocumentRepository"))
                                       .WithService.Base().LifestyleSingleton());
                child.Register(AllTypes.FromAssemblyContaining<DocumentRepository>().BasedOn(typeof(ICanDeleteRepository<>)).WithService.Base().LifestyleSingleton());
                child.Register(Component.For<IActivityCommitHistoryRepository>().ImplementedBy<ActivityCommitHistoryRepository>().LifestyleSingleton());
                child.Install(new CommandHandlersInstaller(), new UnitOfWorkInstaller());
                return new ActivatorContainer(child);
            }).LifeStyle.Transient);
        }

        public T Resolve<T>()
        {
            return Container.Resolve<T>();
        }

        /// <summary>Counts rows straight in the file.</summary>
        public long Count(string table, string where = "1=1")
        {
            // Opens its own connection, so the count reflects what has been written to the file,
            // not what a unit of work still holds.
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT count(*) FROM " + table + " WHERE " + where;
                    return (long)command.ExecuteScalar();
                }
            }
        }

        public void Dispose()
        {
            Container.Dispose();
            // Pooled connections can keep the file open, so the pools are cleared before Delete.
            SQLiteConnection.ClearAllPools();
            System.IO.File.Delete(File);
        }
    }
}
