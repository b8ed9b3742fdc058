using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates AuthSession entities to and from their DTOs.
    /// </summary>
    public interface IAuthSessionTranslator : IEntityTranslator<IAuthSession, AuthSessionDTO> {
    }
}
