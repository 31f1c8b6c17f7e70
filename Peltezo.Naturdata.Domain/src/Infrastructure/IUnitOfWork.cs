/*
 * A disposable unit of work tied to System.Transactions. It exposes its scope option, its local
 * and distributed transaction identifiers, and a settable parent unit.
 */
using System;
using System.Transactions;

namespace Peltezo.Naturdata.Domain.Infrastructure
{
    public interface IUnitOfWork : IDisposable
    {
        void Complete();
        IUnitOfWork Parent { get; set; }
        TransactionScopeOption TransactionScopeOption { get; }
        string LocalTransactionIdentifier { get; }
        Guid DistributedTransactionIdentifier { get; }
    }
}
