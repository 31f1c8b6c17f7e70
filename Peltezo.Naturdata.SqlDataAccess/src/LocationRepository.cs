/*
 * Stores locations with their main areas. The int lookups use the server id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Location = Peltezo.Naturdata.Domain.Domain.Location.Location;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// Every write only stages changes on the shared Db, and no method here calls SaveChanges.
    /// </summary>
    public class LocationRepository : SqlRepositoryBase<Location>
    {
        /// <summary>
        /// Created once over the same Db, so reads go through the context this repository writes
        /// to.
        /// </summary>
        private readonly ActivityStore _store;

        public LocationRepository(SqlRepositoryRegistry registry) : base(registry)
        {
            _store = new ActivityStore(Db);
        }

        /// <summary>
        /// Upsert by local id. Query also sees a location added earlier in the same batch but not
        /// yet saved, so a second Save updates that row and does not add a duplicate.
        /// </summary>
        public override void Save(Location aggregate)
        {
            if (aggregate == null) throw new ArgumentNullException("aggregate");
            var id = aggregate.Id;
            Db.Query(Db.LokalitetStrukturs, l => l.ID == id).FirstOrDefault()
              .OrAdd(Db.LokalitetStrukturs, () => new LokalitetStruktur { ID = id }).CopyFrom(aggregate);
            // The main areas are replaced as a whole. All existing rows for this location are
            // deleted, including unsaved ones, so saving twice in a batch leaves one set of rows.
            Db.DeleteAll(Db.Query(Db.LokalitetMainAreaStrukturs, m => m.LocalLokalitetID == id));
            // Each area row gets a new Guid, so area row ids change on every save. If MainAreas is
            // empty, the location is left with no area rows.
            foreach (var area in aggregate.MainAreas)
                Db.LokalitetMainAreaStrukturs.AddObject(new LokalitetMainAreaStruktur
                {
                    ID = Guid.NewGuid(), LocalLokalitetID = id, LokalitetID = area.LocationId, MainAreaID = area.MainAreaId, Name = area.Name,
                    PercentageOverlap = area.PercentageOverlap, Type = area.Type, UsageType = area.UsageType
                });
        }

        /// <summary>
        /// The area rows are deleted before the location row that FK_LokalitetMainAreaStruktur_0
        /// ties them to. An unknown id changes nothing.
        /// </summary>
        public override void Delete(Guid id)
        {
            Db.DeleteAll(Db.Query(Db.LokalitetMainAreaStrukturs, m => m.LocalLokalitetID == id));
            Db.DeleteAll(Db.Query(Db.LokalitetStrukturs, l => l.ID == id));
        }

        /// <summary>
        /// Int ids are server ids (LokalitetID). They are turned into local IDs through Query,
        /// which also matches added but unsaved rows.
        /// </summary>
        public override IEnumerable<Location> GetByIds(IEnumerable<int> ids)
        {
            var list = ids.ToList();
            return Load(Db.Query(Db.LokalitetStrukturs, l => list.Contains(l.LokalitetID)).Select(l => l.ID));
        }

        public override IEnumerable<Location> GetByIds(IEnumerable<Guid> ids)
        {
            return Load(ids);
        }

        /// <summary>
        /// Null reads are dropped, and each location is wrapped with its local ID as the aggregate
        /// id.
        /// </summary>
        private List<Location> Load(IEnumerable<Guid> ids)
        {
            return ids.Select(id => _store.ReadLocation(id)).Where(l => l != null).Select(l => new Location(l.ID, l)).ToList();
        }
    }
}
