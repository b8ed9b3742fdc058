/*
 * Extends the generic teaching-session-question translator with one settable flag,
 * IncludeStudentResponses, for callers to set.
 */
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    public interface ITeachingSessionQuestionTranslator : IEntityTranslator<ITeachingSessionQuestion, TeachingSessionQuestionDTO> {
        bool IncludeStudentResponses { get; set; }
    }
}
