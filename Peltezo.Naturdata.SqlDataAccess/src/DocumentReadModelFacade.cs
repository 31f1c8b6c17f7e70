/*
 * Reads the documents stored for an activity, by the activity's server id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ReadModelFacades;

namespace Peltezo.Naturdata.SqlDataAccess
{
    public class DocumentReadModelFacade : ReadModelFacadeBase, IDocumentReadModelFacade
    {
        public DocumentReadModelFacade(SqlObjectContextFactory factory) : base(factory)
        {
        }

        /// <summary>
        /// A short-lived context and a store on it are created for each call. Matching is on
        /// AktivitetsID, the server id, so documents saved with a local activity Guid only are not
        /// found.
        /// </summary>
        public IEnumerable<DocumentStructure> GetByActivityId(int activityId)
        {
            using (var db = Factory.CreateObjectContext())
            {
                var store = new ActivityStore(db);
                // The documents are materialised first. The location of each one is then read
                // through the store, one query per document, while the context is still open.
                return db.DokumentStrukturs.Where(d => d.AktivitetsID == activityId).ToList()
                         .Select(d => d.ToStructure(store.ReadLocation(d.LocalLocationID))).ToList();
            }
        }
    }
}
