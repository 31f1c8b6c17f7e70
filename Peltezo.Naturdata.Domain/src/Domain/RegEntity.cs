/*
 * Base of the registration entities. It holds the reg and definition ids, which subclasses set in
 * their constructors, and the Guid of the owning sub activity, which is taken at construction and
 * replaced by AcquireValuesFromServer.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public abstract class RegEntity : Entity<Guid>
    {
        protected RegEntity(Guid id, SubActivity subActivity) : base(id)
        {
            if (subActivity == null) throw new ArgumentNullException("subActivity");
            SubActivityId = subActivity.Id;
        }

        public int RegDefinitionIdentifier { get; protected set; }

        public int RegIdentifier { get; protected set; }

        public Guid SubActivityId { get; private set; }

        /// <summary>
        /// Takes over the owning sub activity after the server has assigned it.
        /// </summary>
        internal void AcquireValuesFromServer(SubActivity subActivity)
        {
            if (subActivity == null) throw new ArgumentNullException("subActivity");
            SubActivityId = subActivity.Id;
        }
    }
}
