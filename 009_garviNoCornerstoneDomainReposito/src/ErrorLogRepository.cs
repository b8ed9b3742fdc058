/*
 * Reads error log entries, newest first by ModifiedTime, straight through the NHibernate session.
 * Each query casts the base repository's GetSession() result to HibernateDatabaseSession to reach
 * the raw ISession, then builds a Criteria query for ErrorLog. Results are returned as IErrorLog.
 * The paged queries use zero-based page numbers, and GetTotalCount supplies the row count needed
 * to work out how many pages there are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class ErrorLogRepository : HibernateRepository<IErrorLog>, IErrorLogRepository
    {
        public ErrorLogRepository()
        {

        }

        public IEnumerable<IErrorLog> GetAllErrorsInDescendingOrder()
        {
            // If GetSession() returns any other session type, this cast throws
            // InvalidCastException.
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            var results = session.CreateCriteria<ErrorLog>()
                .AddOrder(Order.Desc("ModifiedTime"))
                .List<ErrorLog>();
            return results.Cast<IErrorLog>();
        }

        /// <summary>
        /// Paging is zero-based: with pageSize 20 and pageNumber 2 the query skips 40 rows and
        /// returns rows 41 to 60.
        /// </summary>
        public IEnumerable<IErrorLog> GetErrorsInDescendingOrder(int pageSize, int pageNumber)
        {
            var session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            var results = session.CreateCriteria<ErrorLog>()
                .AddOrder(Order.Desc("ModifiedTime"))
                .SetFirstResult(pageSize * pageNumber)
                .SetMaxResults(pageSize)
                .List<ErrorLog>();
            return results.Cast<IErrorLog>();
        }

        public IEnumerable<IErrorLog> GetErrorsInDescendingOrderById(string uniqueId, int pageSize, int pageNumber)
        {
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            // The UniqueSystemId filter is applied before ordering and paging, so page numbers
            // count only that id's entries.
            var results = session.CreateCriteria<ErrorLog>()
                .Add(Restrictions.Eq("UniqueSystemId", uniqueId))
                .AddOrder(Order.Desc("ModifiedTime"))
                .SetFirstResult(pageSize * pageNumber)
                .SetMaxResults(pageSize)
                .List<ErrorLog>();
            return results.Cast<IErrorLog>();

        }

        public int GetTotalCount()
        {
            var session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            // FutureValue defers the query, but reading Value straight away runs it immediately
            // and returns the number of ErrorLog rows.
            var future = session.CreateCriteria(typeof(ErrorLog)).SetProjection(Projections.RowCount()).FutureValue<Int32>();
            return future.Value;
        }

    }
}
