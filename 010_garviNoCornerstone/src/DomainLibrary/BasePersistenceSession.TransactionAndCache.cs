/*
 * Declares, without implementing, the transaction, flush, clear and dispose members each concrete
 * persistence session supplies, so callers reach an isolation level, the current transaction,
 * begin, commit, rollback, flush, clear and dispose through one abstract surface.
 */
using System;
using System.Data;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// The transaction and cache members each storage engine supplies.
    /// </summary>
    public abstract partial class BasePersistenceSession
    {
        public abstract IsolationLevel IsolationLevel { get; }

        public abstract ITransaction Transaction { get; }

        public abstract ITransaction BeginTransaction(IsolationLevel isolationLevel);

        public abstract void CommitTransaction();

        public abstract void RollbackTransaction();

        public abstract void Flush();

        public abstract void Clear();

        public abstract void Dispose();
    }
}
