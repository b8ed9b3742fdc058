/*
 * Ties IMobiKwikLearnerEntity to the generic MemoryRepository base and IMobiKwikLearnerRepository,
 * adding no members.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public class MobiKwikLearnerMemoryRepository : MemoryRepository<IMobiKwikLearnerEntity>, IMobiKwikLearnerRepository
    {
    }
}
