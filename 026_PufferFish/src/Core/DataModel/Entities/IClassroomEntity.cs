/*
 * Declares the read-write properties of a classroom session: session and class identifiers, host
 * names, the student roster and teacher, anonymity and self-paced flags, and timer and
 * annotation-lock state. Most values are nullable, so an implementation can leave any of them
 * unset. Unlike the student, question and answer interfaces, it does not extend IMobileEntityBase.
 */
using System.Collections.Generic;
namespace PufferFish.Core.DataModel.Entities {

    /// <summary>
    /// This interface will provide access to classroom information that will be used
    /// by a presenting application to gain access to classroom information and the classroom roster
    /// </summary>
    public interface IClassroomEntity {
        string SessionCode {
            get ;
            set ;
        }
        string SessionName {
            get ;
            set ;
        }
        string ClassName {
            get ;
            set ;
        }
        List<string> HostName {
            get ;
            set ;
        }
        bool? IsSessionCode {
            get ;
            set ;
        }
        bool? IsStickerId {
            get ;
            set ;
        }
        System.Guid? SessionId {
            get ;
            set ;
        }
        string ClassIdentifier {
            get ;
            set ;
        }
        System.Guid? DesktopId {
            get ;
            set ;
        }
        /// <summary>
        /// The roster and teacher are typed as the concrete StudentEntity and TeacherEntity
        /// classes, not as IStudentEntity or ITeacherEntity.
        /// </summary>
        List<StudentEntity> Students {
            get ;
            set ;
        }
        TeacherEntity Teacher {
            get ;
            set ;
        }
        bool? IsAnonymous {
            get ;
            set ;
        }
        bool? IsSelfPaced {
            get ;
            set ;
        }
        System.DateTime? StartTime {
            get ;
            set ;
        }
        System.Guid? ClassIdGuid {
            get ;
            set ;
        }
        /// <summary>
        /// Remaining time is held as two separate nullable counts, minutes and seconds.
        /// </summary>
        int? MinutesRemaining {
            get ;
            set ;
        }
        int? SecondsRemaining {
            get ;
            set ;
        }
        bool? IsTimerRunning {
            get ;
            set ;
        }
        bool? IsTimerOn {
            get ;
            set ;
        }
        bool? AllAnnotationsLocked {
            get ;
            set ;
        }
        bool? ClearMobileRoster {
            get ; set ;
        }
    }
}
