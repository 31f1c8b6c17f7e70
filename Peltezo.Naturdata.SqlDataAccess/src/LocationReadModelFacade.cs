/*
 * Reads local locations by local or server id, and finds named locations for the location picker:
 * a case-insensitive part of the name, at most maxItemCount hits, each with the server id of an
 * activity placed there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ReadModelFacades;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// Every public method opens its own context from Factory inside a using block, and the results
    /// are made into lists before that block ends.
    /// </summary>
    public class LocationReadModelFacade : ReadModelFacadeBase, ILocationReadModelFacade
    {
        public LocationReadModelFacade(SqlObjectContextFactory factory) : base(factory)
        {
        }

        /// <summary>
        /// Wraps the id in a one-element array and takes FirstOrDefault of the list, so an unknown
        /// local id, or one whose read gives null, yields the default value and not an exception.
        /// </summary>
        public LocationStructure GetById(Guid id)
        {
            return GetByIds(new[] { id }).FirstOrDefault();
        }

        /// <summary>
        /// Looks up by server id (LokalitetID). If several local rows carry the same server id,
        /// only the first one read is returned.
        /// </summary>
        public LocationStructure GetById(int serverId)
        {
            return GetByIds(new[] { serverId }).FirstOrDefault();
        }

        /// <summary>
        /// Maps server ids to local Guid IDs with one database query, then reads each location by
        /// that Guid through Read.
        /// </summary>
        public IEnumerable<LocationStructure> GetByIds(IEnumerable<int> ids)
        {
            // Copied to a list so the id source is enumerated once and Contains can run inside the
            // database query.
            var list = ids.ToList();
            using (var db = Factory.CreateObjectContext())
                return Read(db, db.LokalitetStrukturs.Where(l => list.Contains(l.LokalitetID)).Select(l => l.ID).ToList());
        }

        /// <summary>
        /// The result keeps the order of the given ids. Ids with no location are dropped, and a
        /// repeated id gives a repeated entry.
        /// </summary>
        public IEnumerable<LocationStructure> GetByIds(IEnumerable<Guid> ids)
        {
            // Read returns a finished list, so all ReadLocation calls run before the using block
            // disposes db.
            using (var db = Factory.CreateObjectContext())
                return Read(db, ids);
        }

        /// <summary>
        /// Uses one ActivityStore over the caller's context for all ids. Null reads are filtered
        /// out, so the result can be shorter than the input.
        /// </summary>
        private static List<LocationStructure> Read(NaturDataEntities db, IEnumerable<Guid> ids)
        {
            var store = new ActivityStore(db);
            return ids.Select(id => store.ReadLocation(id)).Where(l => l != null).ToList();
        }

        public IEnumerable<StedStructure> SearchByName(string name, int maxItemCount)
        {
            using (var db = Factory.CreateObjectContext())
            {
                // The first ToList loads every named location, and the case-insensitive filter
                // runs in memory. A null or empty name matches all of them. Matches are sorted by
                // name and then cut to maxItemCount, so 0 or less gives an empty result. For
                // example, "sk" matches both "Eskmose" and "SKOV", and with maxItemCount 1 only
                // "Eskmose" is kept.
                var hits = db.LokalitetStrukturs.Where(l => l.Name != null).ToList()
                             .Where(l => string.IsNullOrEmpty(name) || l.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                             .OrderBy(l => l.Name).Take(maxItemCount).ToList();
                var ids = hits.Select(l => l.ID).ToList();
                // Loads all activities placed at any hit in one query. ToLookup gives an empty
                // group for a location with none, so indexing below never throws.
                var activities = db.AktivitetStrukturs.Where(a => ids.Contains(a.LocalLokalitetID)).ToList().ToLookup(a => a.LocalLokalitetID);
                // ActivityId is the server id of the first activity in the location's group, or
                // null when there is none. The cast to int? makes FirstOrDefault give null and not
                // 0.
                return hits.Select(l => new StedStructure
                {
                    Id = l.LokalitetID,
                    ObjectId = l.ObjectId,
                    Name = l.Name,
                    ShapeWkt = l.ShapeWkt,
                    ActivityId = activities[l.ID].Select(a => (int?)a.AktivitetsID).FirstOrDefault()
                }).ToList();
            }
        }
    }
}
