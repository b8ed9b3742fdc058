using System;
using System.Data;
using System.Diagnostics;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// A SessionManager that creates one PersistenceSession per SessionType, which is a high execution speed, low collision, high resource footprint scenario.
    /// This is appropriate for desktop users, where WCF is use, and for jsp. It is wholly inappropriate for ASP.NET or SOAP. For ASP.NET and SOAP, use the 
    /// ConcurrentSessionManager instead.
    /// </summary>
    public class DesktopSessionManager : IPersistenceSessionManager
    {
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopSessionManager));

        public void DoTransactedWork(SessionType sessionType, SessionWork.DoTransactedWork work)
        {
            DoTransactedWork(sessionType, work, false);
        }


        /// <summary>
        /// There is one shared session per manager instance, and access to it is serialized by
        /// sessionLock.
        /// </summary>
        IPersistenceSession currentSession;
        private readonly object sessionLock = new object();

        public void LockDatabase()
        {
            // This takes the lock without releasing it. The caller must call Monitor.Exit on the
            // same thread, or every later DoTransactedWork call blocks.
            System.Threading.Monitor.Enter(sessionLock);
        }

        public void DoTransactedWork(SessionType sessionType, SessionWork.DoTransactedWork work, bool newSession)
        {
            lock (sessionLock)
            {
                if (work == null)
                    throw new ArgumentNullException("The work delegate passed to DoTransactedWork cannot be null");

                // get the session to start the transaction
                IPersistenceSession session = GetSession(newSession);

                // GetSession creates a session when none exists, so null here means the factory
                // returned none.
                if (session == null)
                {
                    log.Info("Database has not been configured.");
                    return;
                }

                // check to see if they've started a transaction - if so, just process their work delegate and return
                if (session.Transaction != null)
                {
                    // The work joins the caller's open transaction. Commit and disposal stay with
                    // the outer caller.
                    work(session);
                    return;
                }

                // prepare an IDbConnection and ISession for the transaction
                System.Data.IsolationLevel isolationLevel = System.Data.IsolationLevel.ReadCommitted;

                session.BeginTransaction(isolationLevel);

                try
                {
                    // invoke the work delegate
                    work(session);

                    // attempt to commit the data
                    session.Flush();
                    session.CommitTransaction();

                    // The session is disposed after every commit, so the next transaction starts
                    // on a fresh session and no cached entities remain.
                    KillCurrentSession();
                }
                catch (Exception ex)
                {
                    // On failure the session is disposed without an explicit rollback, so
                    // discarding it also discards the uncommitted transaction.
                    KillCurrentSession();

                    // Validation failures are expected and rethrown without logging an error.
                    if (!(ex is ValidationException))
                        log.Error("Error while processing transaction - will rethrow for higher handling", ex);

                    if (ex.Message.Contains("duplicate key") || (ex.InnerException != null && ex.InnerException.Message.Contains("duplicate key")))
                    {
                        ValidationResult vr = new ValidationResult();
                        vr.AddError(string.Empty, "A record with the specified values already exists");
                        throw new ValidationException(vr);
                    }
                    throw;
                }
            }
        }

        public void Configure(PersistenceScheme scheme)
        {
            log.Debug("Reconfiguring...");
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().Configure(scheme);
            log.Debug("Reconfigured");
        }

        public void OpenSession()
        {
            currentSession = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().CreateSession();
        }

        public IPersistenceSession GetSession()
        {
            return GetSession(false);
        }

        public IPersistenceSession GetSession(bool newSession)
        {
            if (newSession)
                KillCurrentSession();

            if (currentSession == null)
            {
                currentSession = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().CreateSession();
            }

            return currentSession;
        }

        /// <summary>
        /// Returns the open current session instance - can be null
        /// </summary>
        public IPersistenceSession GetOpenSession()
        {
            return currentSession;
        }
        
        /// <summary>
        /// Kills the currntly used session - any unflushed modifications will be lost!
        /// </summary>
        public void KillCurrentSession()
        {
            IPersistenceSession session = GetOpenSession();

            if (session != null)
            {
                try
                {
                    session.Dispose();
                }
                catch (Exception e)
                {
                    log.Warn("Error while disposing of errored session - this is not fatal", e);
                }
                currentSession = null;
            }
        }
    }
}
