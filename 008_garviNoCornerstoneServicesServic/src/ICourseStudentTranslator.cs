using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates CourseStudent entities to and from their DTOs.
    /// </summary>
    public interface ICourseStudentTranslator : IEntityTranslator<ICourseStudent, CourseStudentDTO> {
    }
}
