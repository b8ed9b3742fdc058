using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates ProductRegistration entities to and from their DTOs.
    /// </summary>
    public interface IProductRegistrationTranslator : IEntityTranslator<IProductRegistration, ProductRegistrationDTO> {
    }
}
