/*
 * The unit of work of one command batch: the repositories of the batch change the context that
 * SqlRepositoryRegistry shares, and Complete saves all of it at once.
 */
using System;
using System.Transactions;
using Peltezo.Naturdata.Domain.Infrastructure;

namespace Peltezo.Naturdata.SqlDataAccess
{
    public class EntityFrameworkUnitOfWork : IUnitOfWork
    {
        private readonly SqlRepositoryRegistry _registry;
        private readonly Guid _id = Guid.NewGuid();

        public EntityFrameworkUnitOfWork(SqlRepositoryRegistry registry)
        {
            if (registry == null) throw new ArgumentNullException("registry");
            _registry = registry;
        }

        public IUnitOfWork Parent { get; set; }

        public TransactionScopeOption TransactionScopeOption
        {
            get { return TransactionScopeOption.Required; }
        }

        public string LocalTransactionIdentifier
        {
            get { return _id.ToString(); }
        }

        public Guid DistributedTransactionIdentifier
        {
            get { return Guid.Empty; }
        }

        public void Complete()
        {
            _registry.ObjectContext.SaveChanges();
        }

        public void Dispose()
        {
        }
    }
}
