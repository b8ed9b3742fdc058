using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish {
    /// <summary>
    /// Translates NcesDistrict entities to and from their DTOs.
    /// </summary>
    public interface INcesDistrictTranslator : IEntityTranslator<INcesDistrict, NcesDistrictDTO> {
    }
}
