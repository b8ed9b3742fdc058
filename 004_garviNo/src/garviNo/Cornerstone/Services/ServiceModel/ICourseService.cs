/*
 * Declares the course queries CourseServiceCore implements: choosing a logical class, listing
 * courses all at once or by start index and count, counting current-term courses, and fetching a
 * course or its students by Guid.
 */
namespace garviNo.Cornerstone.Services.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using Domain.Entities;
    using Starfish.Contracts;

    public interface ICourseService
    {
        CourseListServiceResult GetLogicalClass();

        IEnumerable<ICourse> GetClasses();

        CourseListServiceResult GetCoursesInTimeOrder(int startIndex, int numberToFetch);

        IntServiceResult GetNumberOfCoursesInCurrentTerm();

        CourseStudentListServiceResult GetAllStudentsInCourse(Guid courseId);

        CourseListServiceResult GetCourseById(Guid courseId);
    }
}
