/*
 * Course storage with lookups by student or identifier, filtered and sorted queries, time-window
 * and paged listings, and a current-term count.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.Query;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface ICourseRepository : IRepository<ICourse>, IEntityRepository
    {
        IEnumerable<ICourse> GetAllCoursesForStudent(IStudent owner);
        ICourse GetCourseByCourseIdentifier(string courseIdentifier);
        bool IsStudentInAnyCourses(IStudent student);
        IEnumerable<ICourse> GetFilteredCoursesForStudent(IStudent student, ICollection<IDataFilter> filters, IList<ISortOrder> sorts);
        IEnumerable<ICourse> GetCurrentAndUpcomingClasses(int minutes);
        /// <summary>
        /// Pages by start index and count, so fetching 20 from index 40 requests the third page of
        /// 20.
        /// </summary>
        IEnumerable<ICourse> GetCoursesInTimeOrder(int startIndex, int numberToFetch);
        int GetNumberOfCoursesInCurrentTerm();

        IEnumerable<ICourse> GetAllUnregisteredCoursesForStudent(IStudent student);
    }
}
