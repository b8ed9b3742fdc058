/*
 * Reads teaching sessions through NHibernate criteria built by the overridden CreateCriteria, so
 * every query shares one fetch plan and de-duplication step. Open sessions are those whose EndTime
 * equals Entity.DefaultDate. The public current and open methods pass a self-paced flag to two
 * private helpers, while the other methods filter by course, end-time range or student. Each query
 * runs with validation mode set to DataEntryMode.Off and ended in a finally. The current and open
 * methods log exceptions and return null, while the iterator methods let exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionHibernateRepository : HibernateRepository<ITeachingSession>, ITeachingSessionRepository
    {
        #region Logging

        /// <summary>
        /// Resolved once from the application container when the type is first used, so a
        /// resolution failure surfaces as a type initialization error rather than at a call site.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(TeachingSessionHibernateRepository));

        #endregion

        /// <summary>
        /// Eagerly fetches Course and its Recurrences only when the current session is not loading
        /// heavy entities. The distinct-root transformer is always set because eager collection
        /// fetches return one row per joined child, which would otherwise repeat a session.
        /// </summary>
        protected override ICriteria CreateCriteria()
        {
            ICriteria criteria = base.CreateCriteria();

            if (!sessionManager.GetSession().LoadHeavyEntities)
                criteria
                    .SetFetchMode("Course", FetchMode.Eager)
                    .SetFetchMode("Course.Recurrences", FetchMode.Eager);

            criteria.SetResultTransformer(new DistinctRootEntityResultTransformer());

            return criteria;
        }

        #region ITeachingSessionRepository Members

        public ITeachingSession GetCurrentTeachingSession()
        {
            return GetCurrentTeachingSession(false);
        }

        public IEnumerable<ITeachingSession> GetOpenSessions()
        {
            return GetOpenSessions(false);
        }

        public ITeachingSession GetCurrentSelfPacedSession()
        {
            return GetCurrentTeachingSession(true);
        }

        public IEnumerable<ITeachingSession> GetOpenSelfPacedSessions()
        {
            return GetOpenSessions(true);
        }

        /// <summary>
        /// Returns the most recently created open session with the given self-paced flag, or null
        /// when none matches or the query throws. For example, open sessions created at 9:00 and
        /// 10:00 yield the 10:00 one.
        /// </summary>
        private ITeachingSession GetCurrentTeachingSession(bool IsSelfPaced)
        {
            ITeachingSession session = null;
            Entity.BeginValidationMode(DataEntryMode.Off);
                
            try
            {
                ICriteria criteria = CreateCriteria().AddOrder(Order.Desc("CreatedTime"))
                    .Add(Restrictions.Eq("EndTime", Entity.DefaultDate))
                    .Add(Restrictions.Eq("IsSelfPaced", IsSelfPaced));

                session = criteria.List<TeachingSession>().FirstOrDefault();
            }
            catch (Exception ex)
            {
                log.Error("Error getting current teaching session", ex);
            }
            finally
            {
                Entity.EndValidationMode();
            }
            
            return session;
        }

        private IEnumerable<ITeachingSession> GetOpenSessions(bool IsSelfPaced)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);
    
            try
            {
                ICriteria criteria = CreateCriteria().AddOrder(Order.Desc("CreatedTime"))
                    .Add(Restrictions.Eq("EndTime", Entity.DefaultDate))
                    .Add(Restrictions.Eq("IsSelfPaced", IsSelfPaced));

                // List executes the query here, inside the try, so its errors are caught; Cast
                // only wraps the list that is already loaded.
                return criteria.List<TeachingSession>().Cast<ITeachingSession>();
            }
            catch (Exception ex)
            {
                log.Error("Error getting open teaching sessions", ex);
            }
            finally
            {
                Entity.EndValidationMode();
            }

            // Reached only after an exception has been logged.
            return null;
        }

        public IEnumerable<ITeachingSession> GetAllOpenSessions()
        {
            Entity.BeginValidationMode(DataEntryMode.Off);

            try
            {
                ICriteria criteria = CreateCriteria().AddOrder(Order.Desc("CreatedTime"))
                    .Add(Restrictions.Eq("EndTime", Entity.DefaultDate));

                return criteria.List<TeachingSession>();
            }
            catch (Exception ex)
            {
                log.Error("Error getting all open teaching sessions", ex);
            }
            finally
            {
                Entity.EndValidationMode();
            }

            return null;
        }

        public IEnumerable<ITeachingSession> GetByCourseAndDateRange(ICourse course, DateTime minTime, DateTime maxTime)
        {
            // Because this is an iterator, nothing here runs until the caller starts enumerating.
            // Validation mode stays off until enumeration finishes or the enumerator is disposed,
            // and query errors go to the caller.
            Entity.BeginValidationMode(DataEntryMode.Off);

            try
            {
                // Keeps the course's sessions whose EndTime falls in the inclusive range minTime
                // to maxTime, newest end first. The inner join to Students drops sessions that
                // have no students, and the transformer folds the rows repeated by the join back
                // into one per session. Calling List on the sub-criteria runs the root query.
                ICriteria criteria = CreateCriteria().AddOrder(Order.Desc("EndTime"))
                    .Add(Restrictions.Eq("Course", course))
                    .Add(Restrictions.Ge("EndTime", minTime))
                    .Add(Restrictions.Le("EndTime", maxTime))
                    .SetResultTransformer(new DistinctRootEntityResultTransformer())
                    .CreateCriteria("Students", JoinType.InnerJoin);

                foreach (ITeachingSession teachingSession in criteria.List<TeachingSession>())
                    yield return teachingSession;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        public IEnumerable<ITeachingSession> GetAllTeachingSessionsForCourse(ICourse course)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);

            try
            {
                ICriteria criteria = CreateCriteria().Add(Restrictions.Eq("Course", course))
                    .SetResultTransformer(new DistinctRootEntityResultTransformer());

                foreach (ITeachingSession teachingSession in criteria.List<TeachingSession>())
                    yield return teachingSession;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        public IEnumerable<ITeachingSession> GetAllSessionsForStudent(IStudent student)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);

            try
            {
                // Fetches the student's link rows and yields each link's session, so a session
                // appears once for each link row.
                ITeachingSessionStudentRepository teachingSessionStudentRepository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>();

                foreach (ITeachingSessionStudent teachingSessionStudent in teachingSessionStudentRepository.GetByStudent(student))
                    yield return teachingSessionStudent.TeachingSession;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        #endregion
    }
}
