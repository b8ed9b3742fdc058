using System;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    /// <summary>
    /// Base presenter for all FavoritesPresenters throughout the infrastructure
    /// </summary>
    public abstract class FavoritesPresenterBase : PresenterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FavoritesPresenterBase"/> class.
        /// </summary>
        /// <param name="view">A representation of the view for this presenter to adjust</param>
        /// <param name="deviceMessenger">needed for communications with devices (student devices)</param>
        protected FavoritesPresenterBase(IFavoritesView view, IDeviceTransceiver deviceMessenger)
            : base(deviceMessenger)
        {
            // Set to null by Deactivate. Paging and open calls need a live view.
            View = view;
        }

        public IFavoritesView View { get; set; }

        /// <summary>
        /// Gets the list of Favorites
        /// </summary>
        /// <param name="getAll">if true, then get all the Favorites (non-paginated)</param>
        public abstract void GetFavorites(bool getAll);

        /// <summary>
        /// Open the file associated with a Favorite
        /// </summary>
        /// <param name="buttonId">the id of the Favorite to open</param>
        public abstract void OpenFavorite(FavoritesButtonId buttonId);

        /// <summary>
        /// Opens the file associated with a favorite based on the Favorite's id
        /// </summary>
        /// <param name="favoriteId"></param>
        public abstract void OpenFavorite(Guid favoriteId);

        /// <summary>
        /// Deactivate runs first so that the view and messenger are released before the base
        /// dispose.
        /// </summary>
        public override void Dispose()
        {
            Deactivate();

            base.Dispose();
        }

        /// <summary>
        /// Calling Deactivate twice only sets the fields to null again.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            View = null;
        }

        /// <summary>
        /// Page up to next page of Favorites if one exists.
        /// </summary>
        /// <remarks>
        /// Paging up decreases the page number.
        /// Change invoker of this method in FavoritesView.Display() if updating the direction of paging.
        /// </remarks>
        public abstract void PageUp();

        /// <summary>
        /// Page down to previous page of favorites if one exists.
        /// </summary>
        /// <remarks>
        /// Paging down increases the page number.
        /// Change invoker of this method in FavoritesView.Display() if updating the direction of paging.
        /// </remarks>
        public abstract void PageDown();
    }
}
