using System;
using System.Linq;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;

namespace FlowDomain
{
    /// <summary>
    /// Roster entry for one student, adding the device link, a per-process numbering and LMS
    /// identifiers to the base student.
    /// </summary>
    public class FlowStudent : Student
    {
        /// <summary>
        /// Shared by every instance, so numbering is per process until resetInternalId sets it back
        /// to zero.
        /// </summary>
        private static int _internalId;

        /// <summary>
        /// Takes the current counter value without advancing it, so several students made this way
        /// share one InternalId.
        /// </summary>
        public FlowStudent()
        {
            InitStudent();
        }

        /// <summary>
        /// The argument is never read; calling this overload is what advances the counter before it
        /// is copied, giving 1, 2, 3 after a reset.
        /// </summary>
        public FlowStudent(bool booleanToIncreaseId)
        {
            _internalId++;
            InitStudent();
        }

        [DataMemberAttribute]
        public string DeviceId { get; set; }

        [DataMemberAttribute]
        public int InternalId { get; set; }

        /// <summary>
        /// getter/setter for is matching between LMS list vs vPads Ids.
        /// 0 = Does not exist.
        /// 1= Exist.
        /// null = dont know.
        /// </summary>
        [DataMemberAttribute]
        public int? IsMatched { get; set; }

        /// <summary>
        /// user identificator on the LMS.
        /// </summary>
        [DataMemberAttribute]
        public string LmsUserId { get; set; }

        /// <summary>
        /// user identificator on the LMS.
        /// </summary>
        [DataMemberAttribute]
        public string LmsCourseMembershipId { get; set; }

        /// <summary>
        /// student can be edited?
        /// </summary>
        [DataMemberAttribute]
        public bool Editable { get; set; }

        /// <summary>
        /// Flag for work-around to identify when roster was loaded from Server (LMS), but StudentId is wrong.
        /// </summary>
        public bool WrongStudentId { get; set; }

        /// <summary>
        /// Runs on every construction, so a fresh Guid replaces any Id and the LMS fields start
        /// empty rather than null.
        /// </summary>
        private void InitStudent()
        {
            InternalId = _internalId;
            Id = System.Guid.NewGuid();
            // Null means the LMS match is not yet known, as distinct from 0 (missing) and 1
            // (found).
            IsMatched = null;
            LmsUserId = string.Empty;
            LmsCourseMembershipId = string.Empty;
        }

        /// <summary>
        /// Resets the internal identifier.
        /// </summary>
        public static void resetInternalId()
        {
            _internalId = 0;
        }
    }
}
