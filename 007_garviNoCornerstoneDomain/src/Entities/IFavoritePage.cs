using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A named page holding up to the maximum number of favorites.
    /// </summary>
    public interface IFavoritePage : IEntity
    {
        #region Properties

        string PageName { get; set; }

        ISet<IFavorite> Favorites { get; set; }

        /// <summary>
        /// This method keeps the favorite collection in sync and is the recommended method to use for adding a favorite.
        /// </summary>
        /// <param name="favorite"></param>
        void AddFavorite(IFavorite favorite);
        
        /// <summary>
        /// This method keeps the favorite collection in sync and is the recommended method to use for removing a favorite.
        /// </summary>
        /// <param name="favorite"></param>
        void RemoveFavorite(IFavorite favorite);

        int GetMaximumNumberOfFavoritesPerPage();

        /// <summary>
        /// Returns remaining favorite slot index values in ascending order if a favorite slot is available, or null
        /// if there is no remaining favorite slot available.
        /// </summary>
        /// <returns></returns>
        IEnumerable<int> GetAvailableFavoriteSlotIndexes();

        /// <summary>
        /// True when the favorite count has reached the maximum per page.
        /// </summary>
        bool IsFull { get; }

        #endregion
    }
}
