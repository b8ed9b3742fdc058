using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates User entities to and from their DTOs.
    /// </summary>
    public interface IUserTranslator : IEntityTranslator<IUser, UserDTO> {
    }
}
