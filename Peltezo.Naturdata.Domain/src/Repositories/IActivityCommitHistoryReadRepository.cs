/*
 * Reads the commit history for one activity Guid; CheckErrorFor takes a list of activity Guids and
 * returns a list of Guids.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Repositories
{
    public interface IActivityCommitHistoryReadRepository
    {
        List<ActivityCommitHistory> GetFor(Guid activityId);
        List<Guid> CheckErrorFor(List<Guid> activityIds);
    }
}
