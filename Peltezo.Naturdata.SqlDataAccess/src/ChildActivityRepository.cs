/*
 * Stores the child-activity rows of an activity. A child activity is read as part of its parent
 * aggregate; the int lookups use the child's server id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// Writes touch only the child-activity row. Reads instead rebuild the whole parent activity
    /// and take the child out of it, so a child is returned only if its parent activity row is
    /// stored.
    /// </summary>
    public class ChildActivityRepository : SqlRepositoryBase<ChildActivity>
    {
        private readonly IActivityDefinitionRepository _definitions;
        private readonly ActivityStore _store;

        public ChildActivityRepository(SqlRepositoryRegistry registry, IActivityDefinitionRepository definitions) : base(registry)
        {
            if (definitions == null) throw new ArgumentNullException("definitions");
            _definitions = definitions;
            _store = new ActivityStore(Db);
        }

        public override void Save(ChildActivity aggregate)
        {
            if (aggregate == null) throw new ArgumentNullException("aggregate");
            var id = aggregate.Id;
            Db.Query(Db.UnderAktivitetStrukturs, u => u.ID == id).FirstOrDefault()
              .OrAdd(Db.UnderAktivitetStrukturs, () => new UnderAktivitetStruktur { ID = id }).CopyFrom(aggregate);
        }

        public override void Delete(Guid id)
        {
            // Deletes every row with this id. An unknown id matches nothing and changes nothing.
            Db.DeleteAll(Db.Query(Db.UnderAktivitetStrukturs, u => u.ID == id));
        }

        public override IEnumerable<ChildActivity> GetByIds(IEnumerable<int> ids)
        {
            var list = ids.ToList();
            return Load(Db.Query(Db.UnderAktivitetStrukturs, u => list.Contains(u.UnderActivityId)));
        }

        public override IEnumerable<ChildActivity> GetByIds(IEnumerable<Guid> ids)
        {
            var list = ids.ToList();
            return Load(Db.Query(Db.UnderAktivitetStrukturs, u => list.Contains(u.ID)));
        }

        private List<ChildActivity> Load(List<UnderAktivitetStruktur> rows)
        {
            // Distinct ensures each parent activity is read and rebuilt only once, even when
            // several requested children belong to it.
            var parentIds = rows.Select(r => r.LocalActivityID).Distinct().ToList();
            var ids = rows.Select(r => r.ID).ToList();
            return Db.Query(Db.AktivitetStrukturs, a => parentIds.Contains(a.ID))
                     .Select(a => _store.ToDomain(_store.Read(a), _definitions))
                     .SelectMany(a => a.UnderActivities).Where(c => ids.Contains(c.Id)).ToList();
        }
    }
}
