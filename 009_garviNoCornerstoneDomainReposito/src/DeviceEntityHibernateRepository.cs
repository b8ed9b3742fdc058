/*
 * Looks up device records with NHibernate criteria queries. Each method casts the base
 * repository's GetSession result to HibernateDatabaseSession to reach the raw NHibernate session.
 * GetDevices loads every DeviceEntity row. The two lookups filter on mapped properties and return
 * the first match, or null when there is none.
 */
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// DeviceEntity Hibernation Repository.
	/// </summary>
	public class DeviceEntityHibernateRepository : HibernateRepository<IDeviceEntity>, IDeviceEntityRepository
	{
		public DeviceEntityHibernateRepository() { }

		public IEnumerable<IDeviceEntity> GetDevices()
		{
            // The cast throws InvalidCastException if GetSession returns any other session type.
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

            // List runs the query at once, and Cast then only wraps the loaded list as the
            // interface type.
            return session.CreateCriteria<DeviceEntity>()
                                .List<DeviceEntity>()
                                .Cast<IDeviceEntity>();
		}

		public IDeviceEntity GetDeviceByUid(string uniqueIdentifier)
		{
			IDeviceEntity ret = null;
			ISession session = ((HibernateDatabaseSession) GetSession()).HibernateSession;

			// Every match is loaded, and the loop keeps the first one and breaks. The query has no
			// ordering, so when several devices share an identifier, the database decides which
			// one comes back.
			foreach (DeviceEntity item in session.CreateCriteria<DeviceEntity>()
                .Add(Restrictions.Eq("UniqueIdentifier", uniqueIdentifier))
                .List<DeviceEntity>())
			{
				ret = item;
				break;
			}

			return ret;
		}

		public IDeviceEntity GetDeviceByVidPid(int vid, int pid)
		{
			IDeviceEntity ret = null;
			ISession session = ((HibernateDatabaseSession) GetSession()).HibernateSession;

			// Criteria restrictions are joined with AND, so a device must match both vid and pid.
			foreach (DeviceEntity item in session.CreateCriteria<DeviceEntity>()
				.Add(Restrictions.Eq("Vid", vid))
                .Add(Restrictions.Eq("Pid", pid))
                .List<DeviceEntity>())
			{
				ret = item;
				break;
			}

			return ret;
		}
	}
}
