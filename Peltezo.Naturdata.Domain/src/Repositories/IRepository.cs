/*
 * Generic repository restricted to AggregateRoot types. It saves one or many aggregates and reads
 * by Guid or int id, singly or in batches, but deletes only by Guid.
 */
using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Domain.Domain;

namespace Peltezo.Naturdata.Domain.Repositories
{
    public interface IRepository<T> where T : AggregateRoot
    {
        void Save(T aggregate);
        void Save(IEnumerable<T> aggregates);
        void Delete(Guid id);
        T GetById(Guid id);
        T GetById(int id);
        IEnumerable<T> GetByIds(IEnumerable<int> ids);
        IEnumerable<T> GetByIds(IEnumerable<Guid> ids);
    }
}
