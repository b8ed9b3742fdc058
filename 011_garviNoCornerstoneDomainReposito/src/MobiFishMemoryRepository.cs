/*
 * Ties IMobiFishEntity to the generic MemoryRepository base and IMobiFishRepository without adding
 * members.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public class MobiFishMemoryRepository : MemoryRepository<IMobiFishEntity>, IMobiFishRepository
    {      
    }
}
