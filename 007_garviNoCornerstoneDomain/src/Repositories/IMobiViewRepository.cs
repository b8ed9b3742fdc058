using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for MobiView devices.
    /// </summary>
    public interface IMobiViewRepository : IEntityRepository, IRepository<IMobiViewEntity>
    {
    }
}
