using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates Question entities to and from their DTOs.
    /// </summary>
    public interface IQuestionTranslator : IEntityTranslator<IQuestion, QuestionDTO> {
    }
}
