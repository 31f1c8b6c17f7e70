/*
 * Abstract base for aggregate roots, identified by a Guid entity id.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public abstract class AggregateRoot : Entity<Guid>
    {
        protected AggregateRoot(Guid id) : base(id)
        {
        }
    }
}
