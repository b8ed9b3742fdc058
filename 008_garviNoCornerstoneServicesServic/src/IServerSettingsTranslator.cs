using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates ServerSettings entities to and from their DTOs.
    /// </summary>
    public interface IServerSettingsTranslator : IEntityTranslator<IServerSettings, ServerSettingsDTO> {
    }
}
