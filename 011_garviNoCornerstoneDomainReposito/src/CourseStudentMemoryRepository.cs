/*
 * Looks up course–student enrollment links by scanning all stored links. Each query skips links
 * whose Student or Course is null before it compares ids, so incomplete links never match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
  public class CourseStudentMemoryRepository : MemoryRepository<ICourseStudent>, ICourseStudentRepository
  {
    public IEnumerable<ICourseStudent> GetByStudent(Guid studentId)
    {
      var results = GetAll().Cast<ICourseStudent>().Where(cs => cs.Student != null && cs.Student.Id == studentId);
      return results;
    }

    public IEnumerable<ICourseStudent> GetByCourse(Guid courseId)
    {
      var results = GetAll().Cast<ICourseStudent>().Where(cs => cs.Course != null && cs.Course.Id == courseId);
      return results;
    }

    public ICourseStudent GetByCourseAndStudent(Guid courseId, Guid studentId)
    {
      var results = GetAll().Cast<ICourseStudent>().Where(cs => cs.Student != null && cs.Student.Id == studentId && cs.Course != null && cs.Course.Id == courseId);
      // Returns null when no link pairs the two ids, and returns the first link if several do.
      return results.FirstOrDefault();
    }

    public ICourseStudent GetByCourseAndStudentId(Guid courseId, string studentId)
    {
      // Matches the student's string StudentId rather than its Guid Id, as GetByCourseAndStudent
      // does. String == is an ordinal, case-sensitive comparison.
      var results = GetAll().Cast<ICourseStudent>().Where(cs => cs.Student != null && cs.Student.StudentId == studentId && cs.Course != null && cs.Course.Id == courseId);
      return results.FirstOrDefault();
    }
  }
} 
