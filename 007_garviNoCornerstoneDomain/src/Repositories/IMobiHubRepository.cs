using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for MobiHub devices.
    /// </summary>
    public interface IMobiHubRepository : IEntityRepository, IRepository<IMobiHub>
    {
    }
}
