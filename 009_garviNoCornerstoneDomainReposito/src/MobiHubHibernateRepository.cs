/*
 * Provides IMobiHub persistence purely through the generic HibernateRepository base, with no extra
 * queries.
 */
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// MobiHub Hibernation Repository.
	/// </summary>
	public class MobiHubHibernateRepository : HibernateRepository<IMobiHub>, IMobiHubRepository
	{
		public MobiHubHibernateRepository() { }
	}
}
