using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates CourseRecurrence entities to and from their DTOs.
    /// </summary>
    public interface ICourseRecurrenceTranslator : IEntityTranslator<ICourseRecurrence, CourseRecurrenceDTO> {
    }
}
