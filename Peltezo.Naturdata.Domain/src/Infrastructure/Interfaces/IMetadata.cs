/*
 * Client metadata operations: reading stored entries, comparing an older set to find out-of-date
 * or missing ones, with forced download optional, and updating one index entry.
 */
using System.Collections.Generic;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Domain.Infrastructure.Interfaces
{
    public interface IMetadata
    {
        IEnumerable<ClientMetadata> GetMetadatasFromStorage();
        IEnumerable<ClientMetadata> FindOutOfDateOrMissedMetadatas(IEnumerable<ClientMetadata> oldMetadatas, bool forceDownload = false);
        void UpdateIndex(ClientMetadata metadataIndex);
        ClientMetadata GetStedMetadata();
    }
}
