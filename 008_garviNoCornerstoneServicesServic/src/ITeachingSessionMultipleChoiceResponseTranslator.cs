using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates TeachingSessionMultipleChoiceResponse entities to and from their DTOs.
    /// </summary>
    public interface ITeachingSessionMultipleChoiceResponseTranslator : IEntityTranslator<ITeachingSessionMultipleChoiceResponse, TeachingSessionMultipleChoiceResponseDTO> {
    }
}
