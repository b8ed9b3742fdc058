using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates StudentImportMap entities to and from their DTOs.
    /// </summary>
    public interface IStudentImportMapTranslator : IEntityTranslator<IStudentImportMap, StudentImportMapDTO> {
    }
}
