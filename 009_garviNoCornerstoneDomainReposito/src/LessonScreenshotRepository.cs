/*
 * Queries the screenshots of one teaching session. Every method restricts TeachingSession.id to
 * the given session id and uses the integer Order property as each screenshot's position. First
 * and last come from ascending or descending sorts limited to one row. The full list is streamed
 * newest first, and an exact position is looked up with its MetaCommands joined. The next free
 * position is the current highest plus one, and the count is a database-side projection over ids.
 */
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Repositories
{

	/// <summary>
	/// LessonScreenshotRepository.
	/// </summary>
	public class LessonScreenshotRepository : HibernateRepository<ILessonScreenshot>, ILessonScreenshotRepository
	{
        public LessonScreenshotRepository() {}

	    /// <summary>
	    /// Returns the screenshot with the lowest Order in the session, or null when the session
	    /// has none.
	    /// </summary>
	    public ILessonScreenshot GetFirst(global::System.Guid sessionId)
	    {
            ILessonScreenshot ret = null;
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

            foreach (LessonScreenshot item in session.CreateCriteria<LessonScreenshot>()
	                .AddOrder(Order.Asc("Order"))
                    .Add(Restrictions.Eq("TeachingSession.id", sessionId))
                    .SetMaxResults(1)
                    .List<LessonScreenshot>())
	        {
	            ret = item;
	            break;
	        }

	        return ret;
	    }

	    /// <summary>
	    /// Mirrors GetFirst with a descending sort, so the screenshot with the highest Order comes
	    /// back, or null.
	    /// </summary>
	    public ILessonScreenshot GetLast(global::System.Guid sessionId)
	    {
            ILessonScreenshot ret = null;
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

            foreach (LessonScreenshot item in session.CreateCriteria<LessonScreenshot>()
                    .AddOrder(Order.Desc("Order"))
                    .Add(Restrictions.Eq("TeachingSession.id", sessionId))
                    .SetMaxResults(1)
                    .List<LessonScreenshot>())
            {
                ret = item;
                break;
            }

            return ret;
	        
	    }

        /// <summary>
        /// Because this is an iterator, neither the session nor the query is touched until the
        /// caller starts enumerating. The query then runs once and yields results from highest
        /// Order down.
        /// </summary>
        public IEnumerable<ILessonScreenshot> GetAllInDescendingOrder(global::System.Guid sessionId)
        {
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            foreach (LessonScreenshot ss in session.CreateCriteria<LessonScreenshot>()
                .AddOrder(Order.Desc("Order"))
                .Add(Restrictions.Eq("TeachingSession.id", sessionId))
                .List<LessonScreenshot>())

            {
                yield return ss;
            }
        }

	    public ILessonScreenshot GetByOrder(int order, global::System.Guid sessionId)
	    {
            ILessonScreenshot ret = null;
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

            foreach(LessonScreenshot item in session.CreateCriteria<LessonScreenshot>()
                .SetFetchMode("MetaCommands", FetchMode.Join)
                .Add(Restrictions.Eq("Order", order))
                .Add(Restrictions.Eq("TeachingSession.id", sessionId))
                .List<LessonScreenshot>())
            {
                ret = item;
                break;
            }
            return ret;
	    }

	    /// <summary>
	    /// With screenshots at orders 0 to 4, the top row has Order 4 and the result is 5. A
	    /// session with no screenshots yields 0, so numbering starts at zero.
	    /// </summary>
	    public int GetNextOrder(global::System.Guid sessionId)
	    {
	        int intRet = 0;
	        ISession session = ((HibernateDatabaseSession) GetSession()).HibernateSession;

	        foreach (LessonScreenshot ss in session
	            .CreateCriteria<LessonScreenshot>()
                .AddOrder(Order.Desc("Order"))
                .Add(Restrictions.Eq("TeachingSession.id", sessionId))
                .SetMaxResults(1)
	            .List<LessonScreenshot>())
	        {
	            intRet = ss.Order + 1;
	            break;
	        }
	        return intRet;
	    }


        public int GetScreenshotCount(global::System.Guid sessionId)
	    {
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

            // The count runs in the database, and UniqueResult returns the number boxed, hence the
            // cast. A session with no screenshots gives 0.
            return (int) session.CreateCriteria<LessonScreenshot>()
                .Add(Restrictions.Eq("TeachingSession.id", sessionId))
                .SetProjection(Projections.Count(Projections.Id()))
                .UniqueResult();
	    }
	}
}
