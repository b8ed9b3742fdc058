using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for NCES schools.
    /// </summary>
    public interface INcesSchoolRepository : IEntityRepository, IRepository<INcesSchool>
    {
    }
}
