using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates TeachingSessionQuestionAnswer entities to and from their DTOs.
    /// </summary>
    public interface ITeachingSessionQuestionAnswerTranslator : IEntityTranslator<ITeachingSessionQuestionAnswer, TeachingSessionQuestionAnswerDTO> {
    }
}
