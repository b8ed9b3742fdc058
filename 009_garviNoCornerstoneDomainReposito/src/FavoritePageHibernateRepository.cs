/*
 * Lists all favorite pages through the raw NHibernate session. Moving a favorite between pages is
 * not supported by this repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// FavoritePage Hibernation Repository.
	/// </summary>
    public class FavoritePageHibernateRepository : HibernateRepository<IFavoritePage>, IFavoritePageRepository
    {
        public FavoritePageHibernateRepository() { }

        public IEnumerable<IFavoritePage> GetFavoritePages()
        {
            var session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

            // No filter or order is applied, so every page row is loaded in database order.
            return session.CreateCriteria<FavoritePage>()
                .List<FavoritePage>()
                .Cast<IFavoritePage>();
        }

        /// <summary>
        /// This throws NotSupportedException as soon as it is called, so resultHandler is never
        /// invoked and callers must be ready for the exception.
        /// </summary>
        public void MoveFavoriteToNewPageAsync(IFavorite favoriteToMove, IFavoritePage targetFavoritePage, RepositoryResultHandler<ServiceResult> resultHandler)
        {
            throw new NotSupportedException();
        }

    }
}
