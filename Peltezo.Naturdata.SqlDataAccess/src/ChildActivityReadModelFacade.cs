/*
 * Reads the child-activity rows of local activities by their row id or by the child's server id, linked to the child's
 * local copy where there is one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ReadModelFacades;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// Unlike the repositories, every call opens its own context from the factory and disposes it
    /// before returning. The returned structures are therefore detached from any later saving.
    /// </summary>
    public class ChildActivityReadModelFacade : ReadModelFacadeBase, IChildActivityReadModelFacade
    {
        public ChildActivityReadModelFacade(SqlObjectContextFactory factory) : base(factory)
        {
        }

        public ChildActivityStructure GetById(Guid id)
        {
            // Returns null when no child-activity row has this row id.
            return GetByIds(new List<Guid> { id }).FirstOrDefault();
        }

        public ChildActivityStructure GetById(int childActivityId)
        {
            // The int is compared with UnderActivityId, the child's server id, and not with the
            // row's Guid. The result is null when nothing matches.
            return GetByIds(new List<int> { childActivityId }).FirstOrDefault();
        }

        public IList<ChildActivityStructure> GetByIds(IList<Guid> ids)
        {
            var list = ids.ToList();
            using (var db = Factory.CreateObjectContext())
                return WithLocalCopies(db, db.UnderAktivitetStrukturs.Where(u => list.Contains(u.ID)).ToList()).Select(u => u.ToStructure()).ToList();
        }

        public IList<ChildActivityStructure> GetByIds(IList<int> childActivities)
        {
            var list = childActivities.ToList();
            using (var db = Factory.CreateObjectContext())
                return WithLocalCopies(db, db.UnderAktivitetStrukturs.Where(u => list.Contains(u.UnderActivityId)).ToList()).Select(u => u.ToStructure()).ToList();
        }
    }
}
