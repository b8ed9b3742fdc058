/*
 * Provides IPulseReceiver persistence entirely through the generic HibernateRepository base, with
 * no additional queries defined.
 */
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// PulseReceiver Hibernation Repository.
	/// </summary>
	public class PulseReceiverHibernateRepository : HibernateRepository<IPulseReceiver>, IPulseReceiverRepository
	{
		public PulseReceiverHibernateRepository() { }
	}
}
