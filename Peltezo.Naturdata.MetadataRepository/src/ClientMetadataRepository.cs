using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.MetadataRepository
{
    /// <summary>
    /// The version of each metadata list the client holds. A list's entry gets the server's version only when the
    /// list has downloaded (the metadata task upserts it), so an entry without one is a list still missing.
    /// </summary>
    public class ClientMetadataRepository : BaseDbRepository<ClientMetadata>, IClientMetadataRepository
    {
        private const string CreateSql = @"CREATE TABLE IF NOT EXISTS ClientMetadata
                      (
                         ObjectName            nvarchar(50) PRIMARY KEY,
                         BuiltVersion          int NOT NULL,
                         ChangedDateTime       datetime NULL,
                         LastBuiltDateTime     datetime NULL
                      )";

        private const string Columns = "ClientMetadata(ObjectName, BuiltVersion, ChangedDateTime, LastBuiltDateTime) VALUES(@ObjectName, @BuiltVersion, @ChangedDateTime, @LastBuiltDateTime)";

        public ClientMetadataRepository(ICurrentUser currentUser) : base(currentUser)
        {
        }

        public override void DropAndCreateTable()
        {
            Execute("DROP TABLE IF EXISTS ClientMetadata");
            CreateIfNotExists();
        }

        public void CreateIfNotExists()
        {
            Execute(CreateSql);
        }

        /// <summary>Records the server's version of the index itself; the lists it names record theirs when they download.</summary>
        public override void FetchDataFromServer()
        {
            CreateIfNotExists();
            DownloadFile<ClientMetadata>("MetadataIndex.json", list => InsertBulk("INSERT OR REPLACE INTO " + Columns, list.Where(p => p.ObjectName == "MetadataIndex")));
        }

        public void Insert(List<ClientMetadata> metadatas)
        {
            InsertBulk("INSERT INTO " + Columns, metadatas);
        }

        public void Upsert(ClientMetadata metadata)
        {
            Execute("INSERT OR REPLACE INTO " + Columns, metadata);
        }

        public void Delete(ClientMetadata metadata)
        {
            Execute("DELETE FROM ClientMetadata WHERE ObjectName = @ObjectName", new { metadata.ObjectName });
        }

        public List<string> GetExistingMetadatas()
        {
            return Query<string>("SELECT ObjectName FROM ClientMetadata WHERE LastBuiltDateTime IS NOT NULL");
        }

        public List<ClientMetadata> GetAll()
        {
            return Query<ClientMetadata>("SELECT * FROM ClientMetadata");
        }

        public ClientMetadata GetBy(string objectName)
        {
            return Query<ClientMetadata>("SELECT * FROM ClientMetadata WHERE ObjectName = @objectName", new { objectName }).FirstOrDefault();
        }
    }
}
