/*
 * Wraps the base session strategy so that any self-paced teaching sessions still open in the
 * repository are closed before a new session starts and whenever a session ends. The closing runs
 * in one read-write transaction, and failures are logged rather than thrown.
 */
using System;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using static garviNo.Cornerstone.DomainLibrary.SessionWork;

namespace garviNo.Desktop.SRS
{
    abstract class SelfPacedSessionDataStrategy : SessionDataStrategy
    {
        #region Member Variables

        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SelfPacedSessionDataStrategy));
        
        #endregion

        public SelfPacedSessionDataStrategy(ISrsSessionController sessionController) : base(sessionController)
        {
        }

        public virtual bool StartSession(string sessionName, Guid courseId)
        {
            EndSelfPacedSession();

            // The true flag passed to the base call marks this start as self-paced.
            return base.StartSession(true, sessionName, courseId);
        }

        public override void EndSession()
        {
            // The parameterless end always resets.
            EndSession(true);
        }

        public override void EndSession(bool shouldReset)
        {
            // Open self-paced sessions are closed before the base class ends its own session.
            EndSelfPacedSession();
            base.EndSession(shouldReset);
        }

        public bool EndSelfPacedSession()
        {
            try
            {
                IPersistenceSessionManager persistenceSessionManager = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();

                persistenceSessionManager.DoTransactedWork(SessionType.ReadAndWrite, new DoTransactedWork(session =>
                {
                    var repo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>();
                    var openSelfPacedSessions = repo.GetOpenSelfPacedSessions();
                    foreach (var openSelfPacedSession in openSelfPacedSessions)
                    {
                        // The end time is stamped with local time before End is called on each
                        // open session.
                        openSelfPacedSession.EndTime = DateTime.Now;
                        openSelfPacedSession.End();
                    }
                }));
            }
            catch (Exception ex)
            {
                log.Error("Failed to end teaching session", ex);
            }

            return false;
        }
    }
}
