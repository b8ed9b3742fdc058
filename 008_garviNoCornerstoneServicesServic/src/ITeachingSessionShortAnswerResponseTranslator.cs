using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates TeachingSessionShortAnswerResponse entities to and from their DTOs.
    /// </summary>
    public interface ITeachingSessionShortAnswerResponseTranslator : IEntityTranslator<ITeachingSessionShortAnswerResponse, TeachingSessionShortAnswerResponseDTO> {
    }
}
