/*
 * Stores the receipts the server returned when an activity was committed. The int lookups use the
 * activity's server id and return all its receipts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Domain;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// Save and Delete only stage changes on the shared Db, and nothing here calls SaveChanges.
    /// </summary>
    public class ReceiptRepository : SqlRepositoryBase<Receipt>
    {
        public ReceiptRepository(SqlRepositoryRegistry registry) : base(registry)
        {
        }

        /// <summary>
        /// Upsert by receipt id. Query also finds a receipt added earlier in the batch but not yet
        /// saved, so it is updated and not added twice.
        /// </summary>
        public override void Save(Receipt aggregate)
        {
            if (aggregate == null) throw new ArgumentNullException("aggregate");
            var id = aggregate.Id;
            Db.Query(Db.AktivitetKvitterings, k => k.ID == id).FirstOrDefault()
              .OrAdd(Db.AktivitetKvitterings, () => new AktivitetKvittering { ID = id }).CopyFrom(aggregate);
        }

        /// <summary>
        /// An unknown id changes nothing.
        /// </summary>
        public override void Delete(Guid id)
        {
            Db.DeleteAll(Db.Query(Db.AktivitetKvitterings, k => k.ID == id));
        }

        /// <summary>
        /// The ints are activity server ids (AktivitetsID), so one id can return several receipts.
        /// For example, {42} returns both receipts stored for activity 42. Stored rows come before
        /// unsaved ones.
        /// </summary>
        public override IEnumerable<Receipt> GetByIds(IEnumerable<int> ids)
        {
            var list = ids.ToList();
            return Db.Query(Db.AktivitetKvitterings, k => list.Contains(k.AktivitetsID)).Select(ToDomain).ToList();
        }

        /// <summary>
        /// Matches the receipt's own ID. Unknown ids are dropped, and a repeated id still gives one
        /// receipt, because each row is tested once against the list.
        /// </summary>
        public override IEnumerable<Receipt> GetByIds(IEnumerable<Guid> ids)
        {
            var list = ids.ToList();
            return Db.Query(Db.AktivitetKvitterings, k => list.Contains(k.ID)).Select(ToDomain).ToList();
        }

        /// <summary>
        /// Stored ResultKode becomes ResultCode, and the receipt keeps both the local and the
        /// server activity id.
        /// </summary>
        private static Receipt ToDomain(AktivitetKvittering k)
        {
            return new Receipt(k.ID, k.LocalActivityID, k.AktivitetsID, new ReceiptStructure { ResultCode = k.ResultKode, ResultReason = k.ResultReason, ResultDetail = k.ResultDetail });
        }
    }
}
