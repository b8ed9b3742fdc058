using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// Enrollment link between a course and a student, holding the sticker and device identifiers
    /// used to join.
    /// </summary>
    public interface ICourseStudent : IEntity
    {
        /// <summary>
        /// Gets/sets the course/device unique id
        /// </summary>
        int StickerId { get; set; }
        /// <summary>
        /// Gets/sets the device ID (used for current courses)
        /// </summary>
        string DeviceId { get; set; }
        /// <summary>
        /// Gets the course
        /// </summary>
        ICourse Course { get; set; }
        /// <summary>
        /// Gets the student
        /// </summary>
        IStudent Student { get; set; }

    }
}
