/*
 * Maps numeric responses between entity and DTO through the shared response mapping alone, with no
 * type-specific fields.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeachingSessionNumericResponseTranslator : TeachingSessionResponseTranslator<ITeachingSessionNumericResponse, ITeachingSessionNumericResponseRepository, TeachingSessionNumericResponseDTO>, ITeachingSessionNumericResponseTranslator
    {
    }
}
