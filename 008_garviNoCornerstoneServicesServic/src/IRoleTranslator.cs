using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates Role entities to and from their DTOs.
    /// </summary>
    public interface IRoleTranslator : IEntityTranslator<IRole, RoleDTO> {
    }
}
