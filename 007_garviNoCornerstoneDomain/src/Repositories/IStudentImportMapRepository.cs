using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for student import column maps.
    /// </summary>
    public interface IStudentImportMapRepository : IEntityRepository, IRepository<IStudentImportMap>
    {
    }
}
