/*
 * Translates multiple-choice responses between entity and DTO with the shared response mapping of
 * student and response text, adding no extra fields.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeachingSessionMultipleChoiceResponseTranslator : TeachingSessionResponseTranslator<ITeachingSessionMultipleChoiceResponse, ITeachingSessionMultipleChoiceResponseRepository, TeachingSessionMultipleChoiceResponseDTO>, ITeachingSessionMultipleChoiceResponseTranslator
    {
    }
}
