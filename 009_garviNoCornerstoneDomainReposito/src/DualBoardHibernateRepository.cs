/*
 * Loads every DualBoardEntity row through the raw NHibernate session taken from the base
 * repository.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// DualBoard Hibernation Repository.
	/// </summary>
	public class DualBoardHibernateRepository : HibernateRepository<IDualBoardEntity>, IDualBoardRepository
	{
		public IEnumerable<IDualBoardEntity> GetDevices()
		{
			var session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

		    // The query runs eagerly in List, and the result is returned as the interface type.
		    return session.CreateCriteria<DualBoardEntity>()
		                                .List<DualBoardEntity>()
		                                .Cast<IDualBoardEntity>();
		}
	}
}
