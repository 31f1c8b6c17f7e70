/*
 * Generic contract for repositories that remove an aggregate root by Guid.
 */
using System;
using Peltezo.Naturdata.Domain.Domain;

namespace Peltezo.Naturdata.Domain.Repositories
{
    public interface ICanDeleteRepository<T> where T : AggregateRoot
    {
        void Delete(Guid id);
    }
}
