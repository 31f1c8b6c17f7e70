/*
 * Opens one NaturDataEntities context against a SQLite connection string at construction and
 * shares it through ObjectContext for the registry's whole lifetime. Disposing the registry
 * disposes that context, so the context must not be used afterward.
 */
using System;
using System.Data.EntityClient;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.SqlDataAccess
{
    public class SqlRepositoryRegistry : IDisposable
    {
        readonly NaturDataEntities _objectContext;

        public SqlRepositoryRegistry(string connectionString)
        {
            if (connectionString == null) throw new ArgumentNullException("connectionString");

            // Uses the same metadata and provider settings as SqlObjectContextFactory, so the two
            // must be changed together.
            var entityConnectionStringBuilder = new EntityConnectionStringBuilder
            {
                Metadata = "res://*/NaturData.csdl|res://*/NaturData.ssdl|res://*/NaturData.msl",
                Provider = "System.Data.SQLite",
                ProviderConnectionString = connectionString
            };

            _objectContext = new NaturDataEntities(entityConnectionStringBuilder.ToString());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the managed context is released, so a call with false does nothing.
            if (disposing)
            {
                _objectContext.Dispose();
            }
        }

        #region Public Interface

        public NaturDataEntities ObjectContext
        {
            get { return _objectContext; }

        }

        #endregion

    }
}
