using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for the questions asked in teaching sessions.
    /// </summary>
    public interface ITeachingSessionQuestionRepository : IEntityRepository, IRepository<ITeachingSessionQuestion>
    {
    }
}
