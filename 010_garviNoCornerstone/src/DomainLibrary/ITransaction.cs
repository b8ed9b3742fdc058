using System;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Disposable, so it should be wrapped in a using block so that it is closed whether it ends in
    /// a commit or a rollback.
    /// </summary>
    public interface ITransaction : IDisposable
    {
        /// <summary>
        /// IsolationLevel as set when the transaction was open
        /// </summary>
        System.Data.IsolationLevel IsolationLevel { get; }

        /// <summary>
        /// Commit any new or updated data to the storage source, either saving to disk or closing a database transaction.
        /// </summary>
        void Commit();
        
        /// <summary>
        /// Back out changes to data since the last commit.  Remove any new objects.  Close an open transaction.
        /// </summary>
        void Rollback();
    }
}
