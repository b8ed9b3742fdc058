using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of TeachingSessionStudent objects.
    /// </summary>
    public class TeachingSessionStudentMemoryRepository : MemoryRepository<ITeachingSessionStudent>, ITeachingSessionStudentRepository
    {
        /// <summary>
        /// Gets the session Students for a particular student
        /// </summary>
        /// <param name="student"></param>
        /// <returns></returns>
        public IEnumerable<ITeachingSessionStudent> GetByStudent(IStudent student)
        {
            // Session students with no Student are skipped instead of throwing, but a null student
            // argument still throws when the filter first runs.
            return GetAll()
                .Cast<ITeachingSessionStudent>()
                .Where(s => s.Student != null && s.Student.Id == student.Id);
        }
    }
}
