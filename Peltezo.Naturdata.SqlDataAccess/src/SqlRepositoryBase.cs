/*
 * Common shape of the aggregate repositories of the command bus's child container: all of them
 * work on the one context that SqlRepositoryRegistry shares for the batch, and leave saving to
 * EntityFrameworkUnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.SqlDataAccess
{
    public abstract class SqlRepositoryBase<T> : IRepository<T> where T : AggregateRoot
    {
        protected readonly NaturDataEntities Db;

        protected SqlRepositoryBase(SqlRepositoryRegistry registry)
        {
            if (registry == null) throw new ArgumentNullException("registry");
            Db = registry.ObjectContext;
        }

        public abstract void Save(T aggregate);
        public abstract void Delete(Guid id);
        public abstract IEnumerable<T> GetByIds(IEnumerable<int> ids);
        public abstract IEnumerable<T> GetByIds(IEnumerable<Guid> ids);

        public void Save(IEnumerable<T> aggregates)
        {
            foreach (var aggregate in aggregates.ToList())
                Save(aggregate);
        }

        public T GetById(Guid id)
        {
            return GetByIds(new[] { id }).FirstOrDefault();
        }

        public T GetById(int id)
        {
            return GetByIds(new[] { id }).FirstOrDefault();
        }
    }
}
