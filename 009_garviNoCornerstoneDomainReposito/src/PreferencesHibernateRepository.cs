/*
 * Reads the preferences record as a single row through the raw NHibernate session.
 */
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// Preferences Hibernation Repository.
	/// </summary>
	public class PreferencesHibernateRepository : HibernateRepository<IPreferences>, IPreferencesRepository
	{
		public PreferencesHibernateRepository() { }
		#region IPreferencesRepository Members

		public IPreferences GetPrefs()
		{
			IPreferences ret = null;
			ISession session=((HibernateDatabaseSession) GetSession()).HibernateSession;

			// At most one row is fetched and no order is set, so with several rows the database
			// picks which one. An empty table returns null.
			foreach (Preferences item in session.CreateCriteria(typeof (Preferences))
			                          	.SetMaxResults(1)
			                          	.List<Preferences>())
			{
				ret = item;
			}
			return ret;
		}

		#endregion
	}
}
