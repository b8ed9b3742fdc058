using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for MobiKwik and MobiLearner devices.
    /// </summary>
    public interface IMobiKwikLearnerRepository : IEntityRepository, IRepository<IMobiKwikLearnerEntity>
    {
    }
}
