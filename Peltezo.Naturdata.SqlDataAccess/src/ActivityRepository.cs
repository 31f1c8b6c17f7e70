/*
 * Stores activity aggregates. Saving recalculates the completion indicators of the activity and its
 * sub activities from the visible-by-value metadata; reading rebuilds the aggregate with the
 * definition of its program. The int lookups use the server id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// Save, Delete and the three lookups all go through one ActivityStore, so reading and writing
    /// an activity use the same row layout. A lookup with an empty id list returns an empty list,
    /// and a null list throws from ToList.
    /// </summary>
    public class ActivityRepository : SqlRepositoryBase<Activity>, ILocationAwareRepository<Activity>
    {
        private readonly IActivityDefinitionRepository _definitions;
        private readonly IVisibleByValueRepository _visibleByValues;
        /// <summary>
        /// The store is built on this repository's own Db, so the rows it adds, changes or deletes
        /// sit in the same context as every other change this repository makes.
        /// </summary>
        private readonly ActivityStore _store;

        public ActivityRepository(SqlRepositoryRegistry registry, IActivityDefinitionRepository definitions, IVisibleByValueRepository visibleByValues)
            : base(registry)
        {
            if (definitions == null) throw new ArgumentNullException("definitions");
            if (visibleByValues == null) throw new ArgumentNullException("visibleByValues");
            _definitions = definitions;
            _visibleByValues = visibleByValues;
            _store = new ActivityStore(Db);
        }

        public override void Save(Activity aggregate)
        {
            if (aggregate == null) throw new ArgumentNullException("aggregate");
            // The indicator is computed before any row is touched and passed in separately.
            // ActivityStore.Write sets it after copying the other fields, because the row's
            // CopyFrom does not set it.
            _store.Write(aggregate, aggregate.CompletionIndicator(_visibleByValues));
        }

        public override void Delete(Guid id)
        {
            // No null or existence check is made here. When nothing is stored under the id, every
            // delete query in the store simply matches no rows.
            _store.Delete(id);
        }

        public override IEnumerable<Activity> GetByIds(IEnumerable<int> ids)
        {
            // The ids are materialised once, so the query filter gets a fixed list and the
            // caller's sequence is enumerated only once. The int overload matches AktivitetsID,
            // while the Guid overload below matches the row ID.
            var list = ids.ToList();
            return Load(Db.Query(Db.AktivitetStrukturs, a => list.Contains(a.AktivitetsID)));
        }

        public override IEnumerable<Activity> GetByIds(IEnumerable<Guid> ids)
        {
            var list = ids.ToList();
            return Load(Db.Query(Db.AktivitetStrukturs, a => list.Contains(a.ID)));
        }

        public IEnumerable<Activity> GetByLocationId(Guid id)
        {
            // Only the activity's own LocalLokalitetID is compared. An activity whose sub
            // activities use this location but whose own location is different is not returned.
            return Load(Db.Query(Db.AktivitetStrukturs, a => a.LocalLokalitetID == id));
        }

        private List<Activity> Load(IEnumerable<AktivitetStruktur> rows)
        {
            // Each row is first read into a full structure, with its own queries for every child
            // table, and then rebuilt into the domain with the definition of its program. The cost
            // therefore grows with the number of rows times the number of child tables.
            return rows.Select(r => _store.ToDomain(_store.Read(r), _definitions)).ToList();
        }
    }
}
