/*
 * Stores documents of activities, their server ids and the paths of their local copies. The int
 * lookups use the server id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// The two update methods change only the tracked rows. Nothing reaches the database until the
    /// shared context saves its changes.
    /// </summary>
    public class DocumentRepository : SqlRepositoryBase<Document>, ICanDeleteRepository<Document>, IDocumentUpdateRepository
    {
        private readonly ActivityStore _store;

        public DocumentRepository(SqlRepositoryRegistry registry) : base(registry)
        {
            _store = new ActivityStore(Db);
        }

        public override void Save(Document aggregate)
        {
            if (aggregate == null) throw new ArgumentNullException("aggregate");
            var id = aggregate.Id;
            // Adds the row when its Guid is new and otherwise overwrites it. The document's
            // location row is referenced by its ids, not written here.
            Db.Query(Db.DokumentStrukturs, d => d.ID == id).FirstOrDefault()
              .OrAdd(Db.DokumentStrukturs, () => new DokumentStruktur { ID = id }).CopyFrom(aggregate);
        }

        public override void Delete(Guid id)
        {
            Db.DeleteAll(Db.Query(Db.DokumentStrukturs, d => d.ID == id));
        }

        public override IEnumerable<Document> GetByIds(IEnumerable<int> ids)
        {
            var list = ids.ToList();
            // The int lookup compares against DokumentID, the server id. Documents that have not
            // yet received a server id therefore cannot be found this way.
            return Load(Db.Query(Db.DokumentStrukturs, d => list.Contains(d.DokumentID)));
        }

        public override IEnumerable<Document> GetByIds(IEnumerable<Guid> ids)
        {
            var list = ids.ToList();
            return Load(Db.Query(Db.DokumentStrukturs, d => list.Contains(d.ID)));
        }

        public void UpdateDocumentIdFromServer(Guid id, int documentIdFromServer)
        {
            // Every row with this Guid is updated. An unknown id finds no rows and does nothing,
            // with no error.
            foreach (var row in Db.Query(Db.DokumentStrukturs, d => d.ID == id))
                row.DokumentID = documentIdFromServer;
        }

        public void UpdateLocalPathFile(Guid id, string localPathFile)
        {
            // This follows the same pattern as the server-id update, setting only LocalPathFile,
            // and does nothing for an unknown id.
            foreach (var row in Db.Query(Db.DokumentStrukturs, d => d.ID == id))
                row.LocalPathFile = localPathFile;
        }

        private List<Document> Load(IEnumerable<DokumentStruktur> rows)
        {
            // Each document is built from its row and its location, read with one extra query per
            // row. A row without a local location gets a null location.
            return rows.Select(r => new Document(r.ID, r.ToStructure(_store.ReadLocation(r.LocalLocationID)))).ToList();
        }
    }
}
