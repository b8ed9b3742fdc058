using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates TeachingSessionStudent entities to and from their DTOs.
    /// </summary>
    public interface ITeachingSessionStudentTranslator : IEntityTranslator<ITeachingSessionStudent, TeachingSessionStudentDTO> {
    }
}
