using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates ResponseChoice entities to and from their DTOs.
    /// </summary>
    public interface IResponseChoiceTranslator : IEntityTranslator<IResponseChoice, ResponseChoiceDTO> {
    }
}
