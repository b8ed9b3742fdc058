using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for true/false responses.
    /// </summary>
    public interface ITeachingSessionTrueFalseResponseRepository : IEntityRepository, IRepository<ITeachingSessionTrueFalseResponse>
    {
    }
}
