using System.Collections.Generic;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.Views
{
    public interface IFavoritesView
    {
        void LogMessage(string message);
        /// <summary>
        /// currentPage and totalPages let the view show where this page lies within the whole list.
        /// </summary>
        void ShowFavorites(
            List<FavoritesDeviceMessage.Favorite> favoritesToShow, 
            int currentPage, 
            int totalPages);
        void HideFavorites();

        /// <summary>
        /// Indicates whether to request individual pages from the remote device
        /// </summary>
        bool RequestIndividualPages { get; }
    }
}
