/*
 * Provides IStudentImportMap persistence entirely through the generic HibernateRepository base,
 * with no additional queries defined.
 */
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// StudentImportMap Hibernation Repository.
	/// </summary>
	public class StudentImportMapHibernateRepository : HibernateRepository<IStudentImportMap>, IStudentImportMapRepository
	{
		public StudentImportMapHibernateRepository() { }
	}
}
