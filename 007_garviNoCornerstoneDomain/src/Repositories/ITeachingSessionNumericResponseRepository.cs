using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for numeric responses.
    /// </summary>
    public interface ITeachingSessionNumericResponseRepository : IEntityRepository, IRepository<ITeachingSessionNumericResponse>
    {
    }
}
