/*
 * Stores course-student links and finds them by student Guid, by course Guid, or by a course Guid
 * paired with either a student Guid or a string student id.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface ICourseStudentRepository : IRepository<ICourseStudent>, IEntityRepository
    {
        IEnumerable<ICourseStudent> GetByStudent(Guid studentId);
        IEnumerable<ICourseStudent> GetByCourse(Guid courseId);
        ICourseStudent GetByCourseAndStudent(Guid courseId, Guid studentId);
        ICourseStudent GetByCourseAndStudentId(Guid courseId, string studentId);
    }
}
