using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A course with its enrolled students and weekly recurrences.
    /// </summary>
    public interface ICourse : IEntity, ICornerstoneEntity
    {
        /// <summary>
        /// Gets/sets the name of the course
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Gets/sets the abbreviated form of name
        /// </summary>
        string Abbreviation { get; set; }
        /// <summary>
        /// Gets/sets the course ID (used for current courses)
        /// </summary>
        string CourseId { get; set; }
        /// <summary>
        /// Gets/sets the section of the course
        /// </summary>
        string Section { get; set; }
        /// <summary>
        /// Gets/sets the start date of the course
        /// </summary>
        DateTime StartDate { get; set; }
        /// <summary>
        /// Gets/sets the end date of the course
        /// </summary>
        DateTime EndDate { get; set; }
        /// <summary>
        /// Adds a student to the course, inserting a row in CourseStudent table
        /// </summary>
        /// <param name="student">Student to add to the course</param>
        void AddStudent(IStudent student, int stickerId);
        /// <summary>
        /// Removes a student from the course, deleting a row from the CourseStudent table
        /// </summary>
        /// <param name="student">Student to remove from the course</param>
        void RemoveStudent(IStudent student);
        /// <summary>
        /// Overload that removes by the enrollment record rather than by the student.
        /// </summary>
        void RemoveStudent(ICourseStudent courseStudent);
        /// <summary>
        /// Gets a list of students enrolled in the current course
        /// </summary>
        ICollection<ICourseStudent> Students { get; set; }
        /// <summary>
        /// Indicates if the Students collection has been filled or has not been called
        /// </summary>
        bool IsStudentsPopulated { get; set; }
        /// <summary>
        /// Recurrences hold the weekly meeting times used by CurrentRecurrence, UpcomingRecurrence
        /// and NextStartTime.
        /// </summary>
        void AddRecurrence(ICourseRecurrence recurrence);
        void RemoveRecurrence(ICourseRecurrence recurrence);
        ICollection<ICourseRecurrence> Recurrences { get; set; }
        /// <summary>
        /// Gets/sets if the course is "active" (currently being taught)
        /// </summary>
        bool IsActive { get; set; }
        /// <summary>
        /// Gets/sets the period for the current course on the Client
        /// </summary>
        string Period { get; set; }
        /// <summary>
        /// Presumes that the given recurrence is part of this course
        /// </summary>
        /// <param name="courseRecurrence"></param>
        /// <returns></returns>
        bool CourseMeetsToday(ICourseRecurrence courseRecurrence);
        /// <summary>
        /// Gets the course's current recurrence (based on time and day of week)
        /// </summary>
        ICourseRecurrence CurrentRecurrence { get; }
        /// <summary>
        /// Gets the course's upcoming recurrence (based on time and day of week)
        /// </summary>
        ICourseRecurrence UpcomingRecurrence { get; }
        /// <summary>
        /// Determines whether or not a student is in the course
        /// </summary>
        /// <param name="student"></param>
        /// <returns></returns>
        bool IsStudentInCourse(IStudent student);
        /// <summary>
        /// Stores a value indicating the ID which was last given to the course element on Academic Planner
        /// </summary>
        string PartnerId { get; set; }
        /// <summary>
        /// Gets the URI of the associated image of the course icon.
        /// </summary>
        string CourseIconUri { get; set; }
        /// <summary>
        /// Stores the ID of the plugin responsible for syncing the course
        /// </summary>
        Guid PluginId { get; set; }
        /// <summary>
        /// Gets the next start time for a course
        /// The next start time is calculated to the nearest minute
        /// </summary>
        DateTime NextStartTime { get; }

    }
}
