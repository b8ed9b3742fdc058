/*
 * Loads every IMobiViewEntity through a criteria query rooted at the interface type.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// MobiView Hibernation Repository.
	/// </summary>
	public class MobiViewHibernateRepository : HibernateRepository<IMobiViewEntity>, IMobiViewRepository
	{
		public IEnumerable<IMobiViewEntity> GetDevices()
		{
			var session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

		    // Because the query targets the interface, NHibernate covers every mapped implementing
		    // class. The list is already typed as the interface.
		    return session.CreateCriteria<IMobiViewEntity>()
		                                .List<IMobiViewEntity>()
		                                .Cast<IMobiViewEntity>();
		}
	}
}
