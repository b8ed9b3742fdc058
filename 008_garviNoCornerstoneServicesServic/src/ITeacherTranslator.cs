using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates Teacher entities to and from their DTOs.
    /// </summary>
    public interface ITeacherTranslator : IEntityTranslator<ITeacher, TeacherDTO> {
    }
}
