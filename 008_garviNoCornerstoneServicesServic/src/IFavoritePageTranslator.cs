using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates FavoritePage entities to and from their DTOs.
    /// </summary>
    public interface IFavoritePageTranslator : IEntityTranslator<IFavoritePage, FavoritePageDTO> {
    }
}
