using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates Favorite entities to and from their DTOs.
    /// </summary>
    public interface IFavoriteTranslator : IEntityTranslator<IFavorite, FavoriteDTO> {
    }
}
