/*
 * Reads the mobile settings record as a single row through the raw NHibernate session.
 */
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// MobileSettings Hibernation Repository.
	/// </summary>
	public class MobileSettingsHibernateRepository : HibernateRepository<IMobileSettings>, IMobileSettingsRepository
	{
		public MobileSettingsHibernateRepository() { }
		#region IMobileSettingsRepository Members

		public IMobileSettings GetMobileSettings()
		{
			IMobileSettings ret = null;
			ISession session=((HibernateDatabaseSession) GetSession()).HibernateSession;

			// Only one row is requested and the query has no ordering, so with several rows the
			// database decides which is returned. An empty table gives null.
			foreach (MobileSettings item in session.CreateCriteria(typeof (MobileSettings))
			                          	.SetMaxResults(1)
			                          	.List<MobileSettings>())
			{
				ret = item;
			}
			return ret;
		}

		#endregion
	}
}
