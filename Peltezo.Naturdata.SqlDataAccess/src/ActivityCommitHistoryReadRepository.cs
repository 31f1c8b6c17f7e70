/*
 * Reads commit-history records back as domain objects, opening and disposing a fresh context from
 * the shared factory on every call so no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.SqlDataAccess
{
    public class ActivityCommitHistoryReadRepository : IActivityCommitHistoryReadRepository
    {
        private readonly SqlObjectContextFactory _factory;

        public ActivityCommitHistoryReadRepository(SqlObjectContextFactory factory)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");
            _factory = factory;
        }

        public List<Domain.ActivityCommitHistory> GetFor(Guid activityId)
        {
            using (var db = _factory.CreateObjectContext())
            {
                // The first ToList runs the filter in the database; ToDto then converts the loaded
                // rows in memory.
                return db.ActivityCommitHistories.Where(x => x.ActivityLocalId == activityId).ToList().Select(x => x.ToDto()).ToList();
            }
        }

        public List<Guid> CheckErrorFor(List<Guid> activityIds)
        {
            // A null or empty list returns an empty result without opening a context.
            if (activityIds == null || activityIds.Count == 0)
                return new List<Guid>();

            using (var db = _factory.CreateObjectContext())
            {
                // Both null and empty messages count as no error, and Distinct lists an activity
                // with several failed commits only once.
                return db.ActivityCommitHistories.Where(x => x.ErrorMessage != "" && x.ErrorMessage != null && activityIds.Contains(x.ActivityLocalId))
                         .Select(x => x.ActivityLocalId).Distinct().ToList();
            }
        }
    }
}
