using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates TeachingSessionNumericResponse entities to and from their DTOs.
    /// </summary>
    public interface ITeachingSessionNumericResponseTranslator : IEntityTranslator<ITeachingSessionNumericResponse, TeachingSessionNumericResponseDTO> {
    }
}
