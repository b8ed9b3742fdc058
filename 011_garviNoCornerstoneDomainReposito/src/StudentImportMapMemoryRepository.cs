using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of StudentImportMap objects.
    /// </summary>
    public class StudentImportMapMemoryRepository : MemoryRepository<IStudentImportMap>, IStudentImportMapRepository
    {
    }
}
