/*
 * Reads rows the way a command batch sees them: what the database holds plus what the shared
 * context has added but not yet saved, minus what it has marked deleted. The unit of work saves
 * only once per batch, so a later command must still find what an earlier one stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Linq.Expressions;

namespace Peltezo.Naturdata.SqlDataAccess
{
    internal static class ObjectContextExtensions
    {
        public static List<T> Query<T>(this ObjectContext context, ObjectSet<T> set, Expression<Func<T, bool>> predicate) where T : EntityObject
        {
            var stored = set.Where(predicate).ToList().Where(e => e.EntityState != EntityState.Deleted);
            var added = context.ObjectStateManager.GetObjectStateEntries(EntityState.Added).Select(e => e.Entity).OfType<T>().Where(predicate.Compile());
            return stored.Concat(added).Distinct().ToList();
        }

        public static void DeleteAll<T>(this ObjectContext context, IEnumerable<T> entities) where T : EntityObject
        {
            foreach (var entity in entities.ToList())
                context.DeleteObject(entity);
        }

        /// <summary>Returns the existing row, or the one create makes (key set) after adding it to the set.</summary>
        public static T OrAdd<T>(this T existing, ObjectSet<T> set, Func<T> create) where T : EntityObject
        {
            if (existing != null)
                return existing;
            var entity = create();
            set.AddObject(entity);
            return entity;
        }
    }
}
