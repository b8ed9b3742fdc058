using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for course recurrences.
    /// </summary>
    public interface ICourseRecurrenceRepository : IEntityRepository, IRepository<ICourseRecurrence>
    {
    }
}
