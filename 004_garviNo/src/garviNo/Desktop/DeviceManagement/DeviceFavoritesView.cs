namespace garviNo.Desktop.DeviceManagement
{
    using System.Collections.Generic;
    using garviNo.Device;
    using garviNo.Device.DeviceMessages;
    using Lightwave.Core.Views;

    /// <summary>
    /// The favourites page of the connected teacher device: a page of favourites (or all of them) is
    /// sent to the device with its page number and the number of pages.
    /// </summary>
    public class DeviceFavoritesView : IFavoritesView
    {
        private readonly IDeviceTransceiver device;

        public DeviceFavoritesView(IDeviceTransceiver device)
        {
            this.device = device;
        }

        /// <summary>The device asks for each page itself.</summary>
        public bool RequestIndividualPages
        {
            get { return true; }
        }

        public void LogMessage(string message)
        {
        }

        public void ShowFavorites(List<FavoritesDeviceMessage.Favorite> favoritesToShow, int currentPage, int totalPages)
        {
            device.SendMessage(new FavoritesDeviceMessage { Favorites = favoritesToShow, CurrentPage = currentPage, TotalPages = totalPages });
        }

        public void HideFavorites()
        {
        }
    }
}
