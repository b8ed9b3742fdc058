/*
 * Runs a caller-supplied delegate inside a session resolved from the container for each call. The
 * session's connection comes from SqlUtilities.CreateDbConnection and is closed and disposed when
 * the work ends. DoTransactedWork opens the connection and wraps the work in a read-committed
 * transaction. DoSessionWork neither opens the connection nor starts a transaction. The delegate
 * gets the session and reaches data through the repositories the session resolves.
 */
using System;
using System.Data;

using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Database
{
    public class SqlSessionManager : ISqlSessionManager
    {
        public SqlSessionManager()
        {
        }

        /// <summary>
        /// This static logger is resolved once, at type initialization, so the container must be
        /// configured before this class is first used.
        /// </summary>
        static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SqlSessionManager));

        /// <summary>
        /// Work receives the session rather than the bare connection, so it obtains repositories
        /// through ISqlSession.ResolveRepository.
        /// </summary>
        public delegate void SessionWorkHandler(ISqlSession session);

        #region ISqlSessionManager Members

        /// <summary>
        /// Commit happens only if work returns without throwing. A failing commit also lands in the
        /// catch and triggers a rollback. Exceptions are logged and then rethrown to the
        /// caller.
        /// </summary>
        public void DoTransactedWork(SessionWorkHandler work)
        {
            using (IDbConnection conn = SqlUtilities.CreateDbConnection())
            {
                ISqlSession session = ApplicationContainer.Instance.ResolveConcrete<ISqlSession>();
                session.Connection = conn;
                // With Default behavior, closing a reader leaves the connection open, so many
                // readers in one unit of work can share it.
                session.CommandBehavior = CommandBehavior.Default;
                // A transaction can only begin on an open connection.
                conn.Open();
                session.Transaction = session.Connection.BeginTransaction(IsolationLevel.ReadCommitted);

                try
                {
                    log.Debug("Beginning new transaction with level " + session.Transaction.IsolationLevel);
                    work(session);
                    session.Transaction.Commit();
                    log.Debug("Committed transaction");
                }
                catch (Exception ex)
                {
                    try
                    {
                        log.Warn("Rolling back transaction...", ex);

                        if (session.Transaction != null)
                        {
                            session.Transaction.Rollback();
                        }
                    }
                    catch (Exception trans)
                    {
                        log.Warn("Failed to rollback transaction", trans);
                    }
                    // A rollback failure is only logged, so it does not replace the original
                    // exception. The bare throw rethrows that exception with its stack trace
                    // intact.
                    throw;
                }
                finally
                {
                    // The explicit Close runs before the using block disposes the connection, on
                    // both the success path and the failure path.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// This method begins no transaction. Errors from work are logged and rethrown, as in
        /// DoTransactedWork.
        /// </summary>
        public void DoSessionWork(SessionWorkHandler work)
        {
            using (IDbConnection conn = SqlUtilities.CreateDbConnection())
            {
                ISqlSession session = ApplicationContainer.Instance.ResolveConcrete<ISqlSession>();
                // There is no Open call here; the connection stays in whatever state
                // CreateDbConnection returned it.
                session.Connection = conn;
                session.CommandBehavior = CommandBehavior.Default;

                try
                {
                    log.Debug("Beginning new database session");
                    work(session);
                }
                catch (Exception ex)
                {
                    log.Warn("Error executing database session", ex);
                    throw;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        #endregion
    }
}
