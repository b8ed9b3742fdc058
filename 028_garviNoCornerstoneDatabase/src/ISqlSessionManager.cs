/*
 * Runs caller work against a fresh session, with or without a transaction.
 */
namespace garviNo.Cornerstone.Database
{
    public interface ISqlSessionManager
    {
        void DoTransactedWork(SqlSessionManager.SessionWorkHandler work);

        void DoSessionWork(SqlSessionManager.SessionWorkHandler work);
    }

}
