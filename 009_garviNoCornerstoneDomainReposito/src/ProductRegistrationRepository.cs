/*
 * Pages through product registrations, newest first by ModifiedTime, using the raw NHibernate
 * session taken from the base repository's HibernateDatabaseSession. It also counts every
 * registration so callers can size their pages.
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
    public class ProductRegistrationRepository : HibernateRepository<IProductRegistration>, IProductRegistrationRepository
    {
        public ProductRegistrationRepository()
        {

        }

        public IEnumerable<IProductRegistration> GetProductRegistrationPage(int pageSize, int pageNumber)
        {
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            // The page is zero-based: pageNumber 0 starts at the first row, and pageNumber 3 with
            // pageSize 10 skips 30 rows.
            var results = session.CreateCriteria<ProductRegistration>()
                .AddOrder(Order.Desc("ModifiedTime"))
                .SetFirstResult(pageSize * pageNumber)
                .SetMaxResults(pageSize)
                .List<ProductRegistration>();
            return results.Cast<IProductRegistration>();
        }
        public int GetTotalCount()
        {
            var session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            var future = session.CreateCriteria(typeof(ProductRegistration)).SetProjection(Projections.RowCount()).FutureValue<Int32>();
            return future.Value;
        }
    }
}
