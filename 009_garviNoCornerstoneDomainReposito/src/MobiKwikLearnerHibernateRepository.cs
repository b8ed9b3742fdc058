/*
 * Loads every learner device through the raw NHibernate session, querying against the interface
 * type.
 */
using System.Collections.Generic;
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using System.Linq;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// MobiKwikLearner Hibernation Repository.
	/// </summary>
	public class MobiKwikLearnerHibernateRepository : HibernateRepository<IMobiKwikLearnerEntity>, IMobiKwikLearnerRepository
	{
		public IEnumerable<IMobiKwikLearnerEntity> GetDevices()
		{
			var session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

		    // The criteria is rooted at the interface, so NHibernate searches the mapped classes
		    // that implement it. Results are listed as the concrete entity and then cast back.
		    return session.CreateCriteria<IMobiKwikLearnerEntity>()
		                                .List<MobiKwikLearnerEntity>()
		                                .Cast<IMobiKwikLearnerEntity>();
		}
	}
}
