using FlowDomain;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Flow.Data
{
    /// <summary>
    /// Grid row copied from a FlowStudent when constructed; later changes to the student do not
    /// reach this row.
    /// </summary>
    public class UMStudentData
    {
        public UMStudentData(FlowStudent student)
        {
            this.InternalId = student.InternalId;
            this.StudentId = student.StudentId;
            this.FirstName = student.FirstName;
            this.LastName = student.LastName;
            this.DeviceId = student.DeviceId;
            this.Editable = student.Editable;
            // New rows start unselected, with WrongId and ReadOnly false and IsMatched null.
            this.IsSelected = false;
        }
        /// <summary>
        /// Gets or sets the internal id.
        /// </summary>
        /// <value>
        /// The internal id.
        /// </value>
        public int InternalId { get; set; }

        /// <summary>
        /// Gets or sets the student id.
        /// </summary>
        /// <value>
        /// The student id.
        /// </value>
        public string StudentId { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        /// <value>
        /// The device id.
        /// </value>
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="UMStudentData"/> is editable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if editable; otherwise, <c>false</c>.
        /// </value>
        public bool Editable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether user is incorrect.
        /// A wong id at the second level
        /// </summary>
        /// <value>
        ///   <c>true</c> if [wrong identifier]; otherwise, <c>false</c>.
        /// </value>
        public bool WrongId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="UMStudentData"/> is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this student, was matched with the actual participant
        /// the problem is that if the studentId does't coincide has an empty value
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is matched; otherwise, <c>false</c>.
        /// </value>
        public int? IsMatched { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [read only].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [read only]; otherwise, <c>false</c>.
        /// </value>
        public bool ReadOnly { get; set; }
    }
}
