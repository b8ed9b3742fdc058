/*
 * Ties INcesSchool entities to the generic MemoryRepository base and INcesSchoolRepository without
 * adding members.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class NcesSchoolMemoryRepository : MemoryRepository<INcesSchool>, INcesSchoolRepository
    {
    }
}
