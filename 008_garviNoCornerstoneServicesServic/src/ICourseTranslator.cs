using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// The three flags change how much of a course the translator reads or writes, so the caller
    /// sets them before translating.
    /// </summary>
    public interface ICourseTranslator : IEntityTranslator<ICourse, CourseDTO> {

        /// <summary>
        /// Gets and sets whether to exclude course name, Code and Code System URL for updates.
        /// </summary>
        bool ReferenceOnly { get; set; }

        /// <summary>
        /// Gets and sets whether to include upcoming course recurrences when translating the DTO.
        /// </summary>
        bool IncludeUpcomingAndCurrentRecurrences { get; set; }

        /// <summary>
        /// Gets and sets whether to include Course Students.
        /// </summary>
        bool IncludeCourseStudents { get; set; }

        void AssignStudentsToEntity(CourseDTO dto, ICourse course);
        /// <summary>
        /// When removeStudents is false, students are only added and none are dropped.
        /// </summary>
        void AssignStudentsToEntity(CourseDTO dto, ICourse course, bool removeStudents);
        void AssignRecurrencesToEntity(CourseDTO dto, ICourse course, bool removeRecurrences);
    }
}
