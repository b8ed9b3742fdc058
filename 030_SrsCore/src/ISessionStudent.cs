namespace Srs.Core
{
    /// <summary>
    /// Student that is registered in a submission session
    /// </summary>
    public interface ISessionStudent
    {
        /// <summary>
        /// Gets or Sets the Pad Id
        /// </summary>
        int PadId { get; set; }

        /// <summary>
        /// In Vote, a non-empty DeviceId takes the place of PadId when votes are compared.
        /// SessionStudent raises a change notice when this value is set.
        /// </summary>
        string DeviceId { get; set; }

        /// <summary>
        /// Gets or Sets the First Name of the student
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or Sets the Last Name of the Student
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// Gets or Sets the Full Name
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Gets or Sets The student id from the join file
        /// </summary>
        string StudentId { get; set; }
    }
}
