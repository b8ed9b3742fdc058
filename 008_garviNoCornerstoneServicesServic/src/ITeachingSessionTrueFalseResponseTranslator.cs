using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates TeachingSessionTrueFalseResponse entities to and from their DTOs.
    /// </summary>
    public interface ITeachingSessionTrueFalseResponseTranslator : IEntityTranslator<ITeachingSessionTrueFalseResponse, TeachingSessionTrueFalseResponseDTO> {
    }
}
