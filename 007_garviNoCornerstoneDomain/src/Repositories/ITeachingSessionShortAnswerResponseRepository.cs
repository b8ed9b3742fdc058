using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for short answer responses.
    /// </summary>
    public interface ITeachingSessionShortAnswerResponseRepository : IEntityRepository, IRepository<ITeachingSessionShortAnswerResponse>
    {
    }
}
