using System;
using System.Data.SQLite;
using System.IO;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Dapper;
using log4net;
using Peltezo.Naturdata.Client.Installers;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.NaturDbService13Proxy;

namespace Peltezo.Naturdata.Tests.Metadata
{
    /// <summary>
    /// A signed-in user of authority 101 with an own data folder (and so an own metadata database), and the container
    /// wired by the client's installers for the metadata part (007 tasks; file registry, repositories, place search), the
    /// user registered first so it stands in for the client's CurrentUserService.
    /// </summary>
    internal sealed class MetadataStore : ICurrentUser, IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "metadata-" + Guid.NewGuid().ToString("N"));
        public readonly WindsorContainer Container = new WindsorContainer();

        public MetadataStore(Action<WindsorContainer> overrides = null)
        {
            Directory.CreateDirectory(Folder);
            Container.Register(Component.For<ILog>().Instance(LogManager.GetLogger(typeof(MetadataStore))));
            Container.Register(Component.For<ICurrentUser>().Instance(this));
            Container.Install(new ProxyTasksInstaller());
            overrides?.Invoke(Container);
            Container.Install(new MetadataRepositoryInstaller());
        }

        public T Get<T>()
        {
            return Container.Resolve<T>();
        }

        public UserMetadata GetMetadata()
        {
            return new UserMetadata { CommonName = "Karen Testbruger", MunicipalityID = 101, Path = Folder };
        }

        /// <summary>Writes rows the seed lists lack straight into a metadata table.</summary>
        public void Sql(string sql, object param = null)
        {
            using (var connection = new SQLiteConnection("Data Source=\"" + Path.Combine(Folder, "Metadata.db") + "\";Version=3;BinaryGUID=True"))
                connection.Execute(sql, param);
        }

        public void Dispose()
        {
            Container.Dispose();
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
