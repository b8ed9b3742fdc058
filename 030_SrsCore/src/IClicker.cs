#region Using directives


#endregion

namespace Srs.Core
{
    /// <summary>
    /// In Clicker, LastName never returns null and FullName is null only when both names are empty.
    /// </summary>
    public interface IClicker
    {
        /// <summary>
        /// Gets or Sets the Pad Id
        /// </summary>
        int PadId { get; set; }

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

        /// <summary>
        /// Gets or Sets the serial number for the device
        /// </summary>
        string SerialNumber { get; set; }
    }
}
