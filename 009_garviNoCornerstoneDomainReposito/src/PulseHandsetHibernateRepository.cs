/*
 * Loads every PulseHandset row through the raw NHibernate session taken from the base repository.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// PulseHandset Hibernation Repository.
	/// </summary>
	public class PulseHandsetHibernateRepository : HibernateRepository<IPulseHandset>, IPulseHandsetRepository
	{
        public IEnumerable<IPulseHandset> GetDevices()
		{
		    var session = ((HibernateDatabaseSession) GetSession()).HibernateSession;

		    // List runs the query eagerly, and Cast exposes the loaded handsets as the interface
		    // type.
		    return session.CreateCriteria<PulseHandset>()
		                                .List<PulseHandset>()
		                                .Cast<IPulseHandset>();
		}

	}
}
