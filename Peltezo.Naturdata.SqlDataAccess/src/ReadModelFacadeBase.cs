/*
 * The read models open a fresh context from the factory for each call and dispose it before they
 * return, so no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peltezo.Naturdata.SqlDataAccess
{
    public abstract class ReadModelFacadeBase
    {
        protected readonly SqlObjectContextFactory Factory;

        protected ReadModelFacadeBase(SqlObjectContextFactory factory)
        {
            if (factory == null) throw new ArgumentNullException("factory");
            Factory = factory;
        }

        /// <summary>
        /// Links child rows to the child's local copy: where a child's server id is a local activity's, the row carries that
        /// activity's local id.
        /// </summary>
        protected static List<UnderAktivitetStruktur> WithLocalCopies(NaturDataEntities db, List<UnderAktivitetStruktur> children)
        {
            var ids = children.Select(u => u.UnderActivityId).Where(id => id > 0).ToList();
            var local = db.AktivitetStrukturs.Where(a => ids.Contains(a.AktivitetsID)).Select(a => new { a.AktivitetsID, a.ID }).ToList();
            foreach (var child in children.Where(u => u.LocalUnderActivityID == null))
                child.LocalUnderActivityID = local.Where(a => a.AktivitetsID == child.UnderActivityId).Select(a => (Guid?)a.ID).FirstOrDefault();
            return children;
        }
    }
}
