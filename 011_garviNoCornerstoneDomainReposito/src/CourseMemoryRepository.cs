/*
 * Answers course queries by scanning every course the base repository returns and filtering in
 * memory with LINQ. Several queries share one current-term test: the course's date span contains
 * the current local time, and it has both recurrences and an upcoming recurrence. Filtered results
 * are deferred, so their predicates run only when the caller enumerates them. The time is captured
 * once, when the method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary.Query;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class CourseMemoryRepository : MemoryRepository<ICourse>, ICourseRepository
    {

        /// <summary>
        /// GetFilteredCoursesForStudent starts from this subset before it applies the caller's
        /// filters and sort orders.
        /// </summary>
        public IEnumerable<ICourse> GetAllCoursesForStudent(IStudent owner)
        {
            IEnumerable<ICourse> result = GetAll().Cast<ICourse>().Where(c => c.IsStudentInCourse(owner));
            return result;
        }

        public ICourse GetCourseByCourseIdentifier(string courseIdentifier)
        {
            // Returns null when no course has the identifier. If identifiers repeat, it returns
            // the first match in the order GetAll yields them.
            return GetAll().FirstOrDefault(x => x.CourseId == courseIdentifier);
        }

        public bool IsStudentInAnyCourses(IStudent student)
        {
            var hasCourses = false;
            // The foreach casts each item to the concrete Course class, so every stored course
            // must be a Course. The loop stops at the first course that contains the student.
            foreach (Course course in GetAll())
            {
                if(course.IsStudentInCourse(student))
                {
                    hasCourses = true;
                    break;
                }
            }

            return hasCourses;
        }

        public IEnumerable<ICourse> GetFilteredCoursesForStudent(IStudent student, ICollection<IDataFilter> filters, IList<ISortOrder> sorts)
        {
            return GetFiltered(GetAllCoursesForStudent(student), filters, sorts);
        }

        public IEnumerable<ICourse> GetCurrentAndUpcomingClasses(int minutes)
        {
            var now = DateTime.Now;
            var classes = GetAll().Cast<ICourse>().Where(c => c.StartDate <= now && c.EndDate >= now && c.Recurrences != null && c.UpcomingRecurrence != null);
            return classes;
        }
        public IEnumerable<ICourse> GetCoursesInTimeOrder(int startIndex, int numberToFetch)
        {
          var now = DateTime.Now;
          // Courses are ordered by NextStartTime ascending, so the course whose next session
          // starts soonest comes first.
          var classes = GetAll().Cast<ICourse>().Where(c => c.StartDate <= now && c.EndDate >= now && c.Recurrences != null && c.UpcomingRecurrence != null).OrderBy(x => x.NextStartTime);
          return classes;
        }

        public int GetNumberOfCoursesInCurrentTerm()
        {
            var now = DateTime.Now;
            var classes = GetAll().Cast<ICourse>().Where(c => c.StartDate <= now && c.EndDate >= now && c.Recurrences != null && c.UpcomingRecurrence != null);
            return classes.Count();
        }

        public IEnumerable<ICourse> GetAllUnregisteredCoursesForStudent(IStudent student)
        {
            IEnumerable<ICourse> result = GetAll().Cast<ICourse>().Where(c => !c.IsStudentInCourse(student));
            return result;
        }
    }
} 
