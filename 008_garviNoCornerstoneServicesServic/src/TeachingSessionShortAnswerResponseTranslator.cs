/*
 * Maps short-answer responses between entity and DTO entirely through the shared response mapping
 * of student and response text.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeachingSessionShortAnswerResponseTranslator : TeachingSessionResponseTranslator<ITeachingSessionShortAnswerResponse, ITeachingSessionShortAnswerResponseRepository, TeachingSessionShortAnswerResponseDTO>, ITeachingSessionShortAnswerResponseTranslator
    {
    }
}
