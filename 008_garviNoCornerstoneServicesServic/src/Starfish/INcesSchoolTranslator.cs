using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish {
    /// <summary>
    /// Translates NcesSchool entities to and from their DTOs.
    /// </summary>
    public interface INcesSchoolTranslator : IEntityTranslator<INcesSchool, NcesSchoolDTO> {
    }
}
