using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates Privilege entities to and from their DTOs.
    /// </summary>
    public interface IPrivilegeTranslator : IEntityTranslator<IPrivilege, PrivilegeDTO> {
    }
}
