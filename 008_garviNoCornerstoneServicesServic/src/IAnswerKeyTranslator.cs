using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates AnswerKey entities to and from their DTOs.
    /// </summary>
    public interface IAnswerKeyTranslator : IEntityTranslator<IAnswerKey, AnswerKeyDTO> {
    }
}
