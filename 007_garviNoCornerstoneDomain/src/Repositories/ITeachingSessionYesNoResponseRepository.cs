using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for yes/no responses.
    /// </summary>
    public interface ITeachingSessionYesNoResponseRepository : IEntityRepository, IRepository<ITeachingSessionYesNoResponse>
    {
    }
}
