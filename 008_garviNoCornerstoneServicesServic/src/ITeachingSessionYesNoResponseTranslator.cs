using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates TeachingSessionYesNoResponse entities to and from their DTOs.
    /// </summary>
    public interface ITeachingSessionYesNoResponseTranslator : IEntityTranslator<ITeachingSessionYesNoResponse, TeachingSessionYesNoResponseDTO> {
    }
}
