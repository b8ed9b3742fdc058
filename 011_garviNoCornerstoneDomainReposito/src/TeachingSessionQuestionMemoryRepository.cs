using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of all questions in a teaching session.
    /// </summary>
    public class TeachingSessionQuestionMemoryRepository : MemoryRepository<ITeachingSessionQuestion>, ITeachingSessionQuestionRepository
    {
    }
}
