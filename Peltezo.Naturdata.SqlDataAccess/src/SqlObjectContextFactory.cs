/*
 * Wraps a plain SQLite connection string in an Entity Framework connection string once, then
 * returns a fresh NaturDataEntities context on every call. Each caller owns the context it
 * receives and must dispose it.
 */
using System;
using System.Data.EntityClient;
using Peltezo.Naturdata.Domain;


namespace Peltezo.Naturdata.SqlDataAccess
{
    public class SqlObjectContextFactory
    {
        private readonly EntityConnectionStringBuilder _entityConnectionStringBuilder = null;

        public SqlObjectContextFactory(string connectionString)
        {
            if (connectionString == null) throw new ArgumentNullException("connectionString");

            // The Metadata value points at the conceptual, storage and mapping models embedded as
            // resources in loaded assemblies.
            _entityConnectionStringBuilder = new EntityConnectionStringBuilder
            {
                Metadata = "res://*/NaturData.csdl|res://*/NaturData.ssdl|res://*/NaturData.msl",
                Provider = "System.Data.SQLite",
                ProviderConnectionString = connectionString
            };
        }

        public NaturDataEntities CreateObjectContext()
        {
            return new NaturDataEntities(_entityConnectionStringBuilder.ToString());
        }
    }
}
