/*
 * The ADO.NET provider factory registered under the invariant name System.Data.SQLite (app.config
 * DbProviderFactories), so that Entity Framework finds SQLite provider services for the NaturData
 * model. Connections, commands and parameters come from System.Data.SQLite; SQL generation comes
 * from System.Data.SQLite.Linq. That assembly was built against an older System.Data.SQLite whose
 * connection-string parser its provider manifest constructor calls, so the manifest is built here
 * from the same embedded manifest XML and options without that constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Data.SQLite;
using System.Data.SQLite.Linq;

namespace Peltezo.Naturdata.SqlDataAccess
{
    public sealed class SqliteEntityProviderFactory : DbProviderFactory, IServiceProvider
    {
        public static readonly SqliteEntityProviderFactory Instance = new SqliteEntityProviderFactory();

        public override DbConnection CreateConnection() { return SQLiteFactory.Instance.CreateConnection(); }
        public override DbCommand CreateCommand() { return SQLiteFactory.Instance.CreateCommand(); }
        public override DbParameter CreateParameter() { return SQLiteFactory.Instance.CreateParameter(); }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return SQLiteFactory.Instance.CreateConnectionStringBuilder(); }
        public override DbCommandBuilder CreateCommandBuilder() { return SQLiteFactory.Instance.CreateCommandBuilder(); }
        public override DbDataAdapter CreateDataAdapter() { return SQLiteFactory.Instance.CreateDataAdapter(); }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(DbProviderServices) ? Services.Instance : null;
        }

        private sealed class Services : DbProviderServices
        {
            internal static readonly Services Instance = new Services();
            private const string ManifestToken = "ISO8601";
            private static readonly DbProviderServices Inner = (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));
            private static readonly Lazy<DbProviderManifest> Manifest = new Lazy<DbProviderManifest>(CreateManifest);

            private static DbProviderManifest CreateManifest()
            {
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
                var type = Inner.GetType().Assembly.GetType("System.Data.SQLite.Linq.SQLiteProviderManifest", true);
                var manifest = FormatterServices.GetUninitializedObject(type);
                typeof(DbXmlEnabledProviderManifest).GetConstructor(flags, null, new[] { typeof(XmlReader) }, null)
                    .Invoke(manifest, new[] { type.GetMethod("GetProviderManifest", flags).Invoke(null, null) });
                // Same options as the connection strings AppConfigManager builds (BinaryGUID=True).
                var options = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase) { { ManifestToken, null }, { "BinaryGUID", "True" } };
                type.GetMethod("SetFromOptions", flags).Invoke(manifest, new object[] { options });
                return (DbProviderManifest)manifest;
            }

            protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
            {
                return Inner.CreateCommandDefinition(providerManifest, commandTree);
            }

            protected override string GetDbProviderManifestToken(DbConnection connection)
            {
                return ManifestToken;
            }

            protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
            {
                return Manifest.Value;
            }
        }
    }
}
