using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for MobiFish devices.
    /// </summary>
    public interface IMobiFishRepository : IEntityRepository, IRepository<IMobiFishEntity>
    {
    }
}
