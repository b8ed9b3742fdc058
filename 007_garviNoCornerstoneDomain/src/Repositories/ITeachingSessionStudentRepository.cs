/*
 * Extends the generic ITeachingSessionStudent repository with one query that returns the
 * session-student records tied to a given IStudent.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface ITeachingSessionStudentRepository : IEntityRepository, IRepository<ITeachingSessionStudent>
    {
        IEnumerable<ITeachingSessionStudent> GetByStudent(IStudent student);
    }
}
