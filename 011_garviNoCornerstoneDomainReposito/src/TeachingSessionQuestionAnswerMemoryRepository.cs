using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of TeachingSessionQuestionAnswer objects.
    /// </summary>
    public class TeachingSessionQuestionAnswerMemoryRepository : MemoryRepository<ITeachingSessionQuestionAnswer>, ITeachingSessionQuestionAnswerRepository
    {
    }
}
