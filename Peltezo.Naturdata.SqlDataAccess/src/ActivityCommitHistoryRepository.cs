/*
 * Appends commit-history records: each Save opens its own context, converts the domain object to
 * an entity and inserts it, never updating or deleting.
 */
using System;
using System.Transactions;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.SqlDataAccess
{
    public class ActivityCommitHistoryRepository : IActivityCommitHistoryRepository
    {
        private readonly SqlObjectContextFactory _factory;

        public ActivityCommitHistoryRepository(SqlObjectContextFactory factory)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");
            _factory = factory;
        }

        public void Save(Domain.ActivityCommitHistory history)
        {
            if (history == null)
                throw new ArgumentNullException("history");

            using (var db = _factory.CreateObjectContext())
            {
                db.ActivityCommitHistories.AddObject(history.ToEntityObject());
                // Without this call the added row is dropped when the context is disposed.
                db.SaveChanges();
            }

        }
    }
}
