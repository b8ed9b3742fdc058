/*
 * Loads every MobiFishEntity row through the raw NHibernate session taken from the base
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
	/// MobiFish Hibernation Repository.
	/// </summary>
	public class MobiFishHibernateRepository : HibernateRepository<IMobiFishEntity>, IMobiFishRepository
	{
		public IEnumerable<IMobiFishEntity> GetDevices()
		{
			var session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

		    // List runs the query at once, and Cast returns the loaded entities as the interface
		    // type.
		    return session.CreateCriteria<MobiFishEntity>()
		                                .List<MobiFishEntity>()
		                                .Cast<IMobiFishEntity>();
		}
	}
}
