/*
 * Stores and queries authorization sessions through NHibernate criteria on the AuthSession entity.
 * A cutoff time is built from the authorization manager's session lifespan setting and the current
 * local time. GetExpiredSessions returns sessions last used before that cutoff, while
 * GetCurrentSession looks only at sessions used at or after it. Every query reaches the NHibernate
 * session by casting the repository's GetSession result to HibernateDatabaseSession. Creating or
 * ending a session from credentials throws NotImplementedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using NHibernate;
using NHibernate.Criterion;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class AuthSessionHibernateRepository : HibernateRepository<IAuthSession>, IAuthSessionRepository
    {
        /// <summary>
        /// The logger is static, so it is resolved from the application container once for the
        /// type, not once per repository instance.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(AuthSessionHibernateRepository));

        public AuthSessionHibernateRepository()
            : base()
        {
        }

        #region IAuthSessionRepository Members
        
        public IEnumerable<IAuthSession> GetExpiredSessions()
        {
            int lifeSpanMinutes = ApplicationContainer.Instance.ResolveConcrete<IAuthorizationManager>().AuthorizationSessionLifeSpanMinutes;
            TimeSpan timeToSubtract = new TimeSpan(lifeSpanMinutes / (24 * 60), lifeSpanMinutes % (24 * 60), 0);

            DateTime expiredTime = DateTime.Now.Subtract(timeToSubtract);
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            // Because this is an iterator, the query runs only when the caller starts enumerating.
            // A session whose LastUsed equals the cutoff is not counted as expired.
            foreach (AuthSession authSession in session.CreateCriteria(typeof(AuthSession)).Add(Restrictions.Lt("LastUsed", expiredTime)).List<AuthSession>())
                yield return authSession;
        }

        /// <summary>
        /// Retrieves the user's current session, or null if no current session exists.
        /// </summary>
        public IAuthSession GetCurrentSession(IUser user)
        {
            IAuthSession currentSession = null;

            // Any failure while resolving the lifespan or running the query is logged, and the
            // method then returns null, just as it does when no live session exists.
            try
            {
                int lifeSpanMinutes = ApplicationContainer.Instance.ResolveConcrete<IAuthorizationManager>().AuthorizationSessionLifeSpanMinutes;
                TimeSpan timeToSubtract = new TimeSpan(lifeSpanMinutes / (24 * 60), lifeSpanMinutes % (24 * 60), 0);

                DateTime expiredTime = DateTime.Now.Subtract(timeToSubtract);
                ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

                // The results are sorted newest first, so if a user holds several live sessions,
                // element 0 is the most recently used one.
                IList<AuthSession> authSessions = session.CreateCriteria(typeof(AuthSession))
                .Add(Restrictions.Ge("LastUsed", expiredTime))
                .Add(Restrictions.Eq("AuthorizedUser", user))
                .AddOrder(Order.Desc("LastUsed"))
                .List<AuthSession>();

                if (authSessions.Count > 0)
                {
                    currentSession = authSessions[0];
                }
            }
            catch (Exception exception)
            {
                log.Error("Error while getting user's current auth session", exception);
            }

            return currentSession;
        }
        
        public void DeleteAllSessions(IUser user)
        {
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            // Every session belonging to the user is deleted, whether or not it has expired, by
            // loading each one and deleting it through the same NHibernate session.
            foreach (AuthSession authSession in session.CreateCriteria(typeof(AuthSession)).Add(Restrictions.Eq("AuthorizedUser", user)).List<AuthSession>())
            {
                session.Delete(authSession);
            }
        }

        public IUser GetAuthorizedUser(Guid authSessionId)
        {
            return GetById(authSessionId).AuthorizedUser;
        }

        #region Obsolete authentication code
        
        public Guid CreateSession(string username, string password)
        {
            throw new NotImplementedException("CreateSession not implemented in garviNo.Cornerstone.Domain.Repositories.AuthSessionHibernateRepository");
        }

        public void EndSession(Guid authSessionId)
        {
            throw new NotImplementedException("EndSession not implemented in garviNo.Cornerstone.Domain.Repositories.AuthSessionHibernateRepository");
        }

        #endregion
        #endregion
    }
}
