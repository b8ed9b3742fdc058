/*
 * Provides INcesSchool persistence using only the generic HibernateRepository base, with no
 * queries of its own.
 */
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// NcesSchool Hibernation Repository.
	/// </summary>
	public class NcesSchoolRepository : HibernateRepository<INcesSchool>, INcesSchoolRepository
	{
		public NcesSchoolRepository() { }
	}
}
