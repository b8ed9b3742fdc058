using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates MobileSettings entities to and from their DTOs.
    /// </summary>
    public interface IMobileSettingsTranslator : IEntityTranslator<IMobileSettings, MobileSettingsDTO> {
    }
}
