/*
 * Exposes IMessageCenterMessage persistence through the generic HibernateRepository base alone,
 * adding no queries of its own.
 */
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// MessageCenterMessage Hibernation Repository.
	/// </summary>
	public class MessageCenterMessageHibernateRepository : HibernateRepository<IMessageCenterMessage>, IMessageCenterMessageRepository
	{
		public MessageCenterMessageHibernateRepository() { }
	}
}
