/*
 * Provides INcesDistrict persistence using only the generic HibernateRepository base, with no
 * custom queries.
 */
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// NcesDistrict Hibernation Repository.
	/// </summary>
	public class NcesDistrictRepository : HibernateRepository<INcesDistrict>, INcesDistrictRepository
	{
		public NcesDistrictRepository() { }
	}
}
