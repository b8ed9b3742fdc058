using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates Student entities to and from their DTOs.
    /// </summary>
    public interface IStudentTranslator : IEntityTranslator<IStudent, StudentDTO> {
    }
}
