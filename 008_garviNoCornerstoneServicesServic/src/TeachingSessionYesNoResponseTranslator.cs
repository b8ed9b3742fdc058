/*
 * Adds no members of its own; TeachingSessionResponseTranslator does all the mapping for yes/no
 * responses and their repository.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeachingSessionYesNoResponseTranslator: TeachingSessionResponseTranslator<ITeachingSessionYesNoResponse, ITeachingSessionYesNoResponseRepository, TeachingSessionYesNoResponseDTO>, ITeachingSessionYesNoResponseTranslator
    {
    }
}
