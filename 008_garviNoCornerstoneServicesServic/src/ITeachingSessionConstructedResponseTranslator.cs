using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates TeachingSessionConstructedResponse entities to and from their DTOs.
    /// </summary>
    public interface ITeachingSessionConstructedResponseTranslator : IEntityTranslator<ITeachingSessionConstructedResponse, TeachingSessionConstructedResponseDTO> {
    }
}
