/*
 * Updates a document found by Guid with its server document id or its local file path.
 */
using System;

namespace Peltezo.Naturdata.Domain.Repositories
{
    public interface IDocumentUpdateRepository
    {
        void UpdateDocumentIdFromServer(Guid id, int documentIdFromServer);
        void UpdateLocalPathFile(Guid id, string localPathFile);
    }
}
