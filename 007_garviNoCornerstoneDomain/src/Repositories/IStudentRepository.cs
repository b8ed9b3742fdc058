/*
 * Extends the generic IStudent repository with lookup by a string student id and a per-course
 * query for unregistered students.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IStudentRepository : IRepository<IStudent>, IEntityRepository
    {
        IStudent GetByStudentId(string studentId);
        IEnumerable<IStudent> GetAllUnregisteredStudentsForCourse(ICourse course);
    }
}
