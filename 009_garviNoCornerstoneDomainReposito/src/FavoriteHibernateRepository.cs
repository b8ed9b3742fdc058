/*
 * Reads favorites through NHibernate criteria on the SequenceOrder property. One method returns
 * them all sorted by that value, and the other fetches the favorite holding a given position, or
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// Favorite Hibernation Repository.
	/// </summary>
	public class FavoriteHibernateRepository : HibernateRepository<IFavorite>, IFavoriteRepository
	{
		public FavoriteHibernateRepository() { }
        public IEnumerable<IFavorite> GetAllInAscendingOrder()
        {
            var session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

            // Sorting is done by the database, so favorites come back lowest SequenceOrder first.
            return session.CreateCriteria<Favorite>()
                .AddOrder(Order.Asc("SequenceOrder"))
                .List<Favorite>()
                .Cast<IFavorite>();

        }

	    public IFavorite GetFavoriteBySequenceOrder(int sequenceOrder)
	    {
	        IFavorite ret = null;
	        ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

            // SetMaxResults(1) limits the loop to one pass. If positions are duplicated, which one
            // is returned is left to the database, and an empty result leaves ret null.
            foreach (var favorite in session.CreateCriteria<Favorite>()
                .Add(Restrictions.Eq("SequenceOrder", sequenceOrder))
                .SetMaxResults(1)
                .List<Favorite>())
            {
                ret = favorite;
            }

	        return ret;
	    }
	}
}
