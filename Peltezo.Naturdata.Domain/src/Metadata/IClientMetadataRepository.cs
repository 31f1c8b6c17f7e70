/*
 * Stored client metadata. It can ensure its store exists, insert a batch, upsert or delete one
 * entry, and read all entries, a list of strings, or one entry by object name.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IClientMetadataRepository : IMetadataDbRepository<ClientMetadata>
    {
        void CreateIfNotExists();
        void Insert(List<ClientMetadata> metadatas);
        void Upsert(ClientMetadata metadata);
        void Delete(ClientMetadata metadata);
        List<string> GetExistingMetadatas();
        List<ClientMetadata> GetAll();
        ClientMetadata GetBy(string objectName);
    }
}
