using System;
using System.Data;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// A SessionManager that assumes that there will be a ton of contention for the persistence layer, and therefore creates one persistence session
    /// per thread.  This is more thrifty on resources, but creates the strong possibility of optimistic concurrency collisions arising from colliding
    /// inserts and updates on different persistence sessions.
    /// 
    /// If you use this, be prepared to accept that infrequent transaction failures are going to rear their ugly heads and you'll need to take remedial
    /// action or wait for the user to retry the transaction (nothing says this can't be wrapped in a retry block).
    /// </summary>
    public class ConcurrentSessionManager : IPersistenceSessionManager
    {
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ConcurrentSessionManager));

        public void LockDatabase()
        {
            throw new InvalidOperationException("Can't lock a concurrent session manager - this is for use on scalable systems where locking wouldn't make sense. If you are trying to lock this, you probably meant to use something like the DesktopSessionManager instead.");
        }

        public void DoTransactedWork(SessionType sessionType, SessionWork.DoTransactedWork work)
        {
            // logic: 
            // grab the current session
            // if the transaction object isn't null, someone upstack from  us has started this transaction.  we don't have to do
            //      anything except process the work delegate, because commit and rollback are someone else's responsibility
            // if the transaction is null, we need to start it and commit it (and rollback on error)

            IPersistenceSession currentSession = GetSession();

            // An open transaction means an outer caller owns the commit and rollback, so the work
            // simply joins it.
            if (currentSession.Transaction != null)
            {
                // An open ReadUncommitted transaction is treated as read-only, so read/write work
                // inside it is refused.
                System.Data.IsolationLevel il = currentSession.IsolationLevel;

                // make sure they haven't tried to write in a read-only transaction
                if (sessionType == SessionType.ReadAndWrite && il == System.Data.IsolationLevel.ReadUncommitted)
                    throw new Exception("Unable to perform read/write database work because a read-only transaction is already underway; this work must be done outside of the scope of the read-only work that triggered it");
                
                // call work delegate and jump out of method
                work(currentSession);
            }
            else
            {
                // prepare an IDbConnection and ISession for the transaction
                System.Data.IsolationLevel isolationLevel = System.Data.IsolationLevel.ReadCommitted;

                // Read-Only
                if (sessionType == SessionType.ReadOnly || sessionType == SessionType.ReadAndWrite)
                {
                    isolationLevel = System.Data.IsolationLevel.ReadCommitted;
                }

                // Dirty Read-Only
                if (sessionType == SessionType.DirtyReadOnly)
                {
                    // Only DirtyReadOnly reads uncommitted data. Every other session type uses
                    // ReadCommitted.
                    isolationLevel = System.Data.IsolationLevel.ReadUncommitted;
                }

                // now try to commit the data
                bool retryDataCommit = true;

                while (retryDataCommit)
                {
                    retryDataCommit = false;

                    currentSession.BeginTransaction(isolationLevel);

                    try
                    {
                        work(currentSession);   // TRANSACTION WORK DONE HERE

                        // Flushing before commit makes pending changes reach the database inside
                        // the transaction, so write errors land in the catch below.
                        currentSession.Flush();     // this makes sure all accumulated things really get saved

                        currentSession.CommitTransaction();
                    }
                    catch (Exception ex) // StaleObjectStateException handling
                    {
                        // always rollback the session and kill it
                        try
                        {
                            // A rollback that fails is only logged, so the session is still
                            // discarded and the original error is not hidden.
                            currentSession.RollbackTransaction();
                        }
                        catch(Exception exRollback)
                        {
                            log.Warn("Failed to rollback transaction", exRollback);
                        }
                        // We should always have the opportunity to reset transactional
                        // state.
                        KillCurrentSession();

                        // The type is matched by name so this layer does not reference the ORM. A
                        // stale-object conflict retries the whole work on a fresh session, with no
                        // limit on attempts, so the work delegate must be safe to run again.
                        if (ex.GetType().Name == "StaleObjectStateException")
                        {
                            // exception most likely caused by an ID collision, so set up the transaction
                            // to retry against the next ID key from the key generator
                            retryDataCommit = true;

                            OpenSession();
                            currentSession = GetSession();
                            log.Debug("Trying transaction again because their was an optimistic concurrency collision");
                        }
                        else
                        {
                            log.Error("Error while processing transaction - will rethrow for higher handling", ex);

                            // Duplicate-key errors, found by message text in the exception or its
                            // inner exception, are turned into a user-facing ValidationException.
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
            }
        }

        public void Configure(PersistenceScheme scheme)
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().Configure(scheme);
        }

        public void OpenSession()
        {
            IPersistenceSession s = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().CreateSession();

            // The session is stored per call context (WCF operation, HTTP request or logical
            // call), so each request gets its own session.
            ContextDataManager.Put(ContextDataManager.ContextDataName.CurrentPersistenceSession, s);
        }

        public IPersistenceSession GetSession()
        {
            return GetSession(false);
        }

        public IPersistenceSession GetSession(bool newSession)
        {
            IPersistenceSession session = null;

            if (newSession)
            {
                // The old session is disposed before the new one replaces it in context storage.
                KillCurrentSession();
                session = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().CreateSession();

                ContextDataManager.Put(ContextDataManager.ContextDataName.CurrentPersistenceSession, session);
            }
            else
            {
                session = ContextDataManager.Get(ContextDataManager.ContextDataName.CurrentPersistenceSession) as IPersistenceSession;

                if (session == null)
                {
                    session = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().CreateSession();
                    ContextDataManager.Put(ContextDataManager.ContextDataName.CurrentPersistenceSession, session);
                }
            }

            return session;
        }

        /// <summary>
        /// Returns the open current session instance - can be null
        /// </summary>
        public IPersistenceSession GetOpenSession()
        {
            return ContextDataManager.Get(ContextDataManager.ContextDataName.CurrentPersistenceSession) as IPersistenceSession;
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

                // The slot is cleared so the next GetSession creates a new session instead of
                // returning a disposed one.
                ContextDataManager.Put(ContextDataManager.ContextDataName.CurrentPersistenceSession, null);
            }
        }
    }
}
