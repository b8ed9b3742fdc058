/*
 * Looks up students by their string StudentId. It also lists the students not enrolled in a given
 * course by checking each stored student against the course's enrollment links.
 */
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
  public class StudentMemoryRepository : MemoryRepository<IStudent>, IStudentRepository
  {
    public IStudent GetByStudentId(string studentId)
    {
      return GetAll().Where(student => student.StudentId == studentId).FirstOrDefault();
    }

    public IEnumerable<IStudent> GetAllUnregisteredStudentsForCourse(ICourse course)
    {
        // This is an iterator, so nothing runs until the result is enumerated. Each unregistered
        // student is yielded as soon as it is found.
        foreach(IStudent student in GetAll())
        {
            bool isRegistered = false;
            foreach (ICourseStudent cs in course.Students)
            {
                // == on interface references compares identity. A different instance that
                // represents the same student is still treated as unregistered.
                if (cs.Student == student)
                {
                    isRegistered = true;
                    break;
                }
            }
            if (!isRegistered)
            {
                 yield return student;
            }
        }
    }
  }
} 
