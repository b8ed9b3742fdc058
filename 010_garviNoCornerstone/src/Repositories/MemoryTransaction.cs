/*
 * Meets ITransaction for in-memory repositories by recording only the isolation level it is given.
 * Commit, Rollback and Dispose do nothing, so repository changes take effect immediately and
 * Rollback does not undo them.
 */
using System;
using System.Data;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Repositories
{
    public class MemoryTransaction : ITransaction
    {
        private IsolationLevel isolationLevel;
        public MemoryTransaction(IsolationLevel isolationLevel)
        {
            this.isolationLevel = isolationLevel;
        }
        #region ITransaction Members

        public IsolationLevel IsolationLevel
        {
            get { return isolationLevel; }
        }

        public void Commit()
        {
        }

        public void Rollback()
        {
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
