/*
 * Reads privileges through NHibernate. GetParents returns the top-level privileges, and GetByName
 * finds one privilege by its unique Name. Both work through the session and helpers of the generic
 * Hibernate repository base.
 */
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class PrivilegeHibernateRepository : HibernateRepository<IPrivilege>, IPrivilegeRepository
    {
        #region IPrivilegeRepository Members

        /// <summary>
        /// Top-level means Parent is null, and results are sorted by Name descending. Because this
        /// is an iterator, the query runs only on the first MoveNext; it loads the whole list and
        /// then yields the items one at a time.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IPrivilege> GetParents()
        {
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            using (
                IEnumerator<Privilege> privs =
                    session.CreateCriteria(typeof(Privilege)).Add(Restrictions.IsNull("Parent")).AddOrder(
                        Order.Desc("Name")).List<Privilege>().GetEnumerator())
            {
                while (privs.MoveNext())
                {
                    Privilege privvy = privs.Current;
                    yield return privvy;
                }
            }
        }

        public IPrivilege GetByName(string name)
        {
            return GetByUniqueProperty("Name", name);
        }

        #endregion
    }
}
