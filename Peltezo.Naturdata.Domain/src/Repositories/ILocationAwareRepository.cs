/*
 * Extends the aggregate repository with a lookup of all aggregates for one location Guid.
 */
using Peltezo.Naturdata.Domain.Domain;
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Repositories
{
    public interface ILocationAwareRepository<T> : IRepository<T> where T : AggregateRoot
    {
        IEnumerable<T> GetByLocationId(Guid id);
    }
}
