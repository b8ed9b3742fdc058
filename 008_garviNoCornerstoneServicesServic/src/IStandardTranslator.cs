using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates Standard entities to and from their DTOs.
    /// </summary>
    public interface IStandardTranslator : IEntityTranslator<IStandard, StandardDTO> {
    }
}
