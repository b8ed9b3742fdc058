/*
 * Declares the read-write data kept for one student on a mobile device: join code, database and
 * application identifiers, sticker number, session and device IDs, connection state, annotation
 * lock, shared region and guest flag. As an IMobileEntityBase, it must also report its entity type
 * and hand out deltas.
 */
using System;

namespace PufferFish.Core.DataModel.Entities {
    public interface IStudentEntity : IMobileEntityBase {
        string JoinCode {
            get;
            set;
        }
        Guid? StudentDatabaseID {
            get;
            set;
        }
        string StudentName {
            get;
            set;
        }
        string StudentId {
            get;
            set;
        }
        int? StickerId {
            get;
            set;
        }
        string ApplicationId {
            get;
            set;
        }
        Guid? SessionId {
            get;
            set;
        }
        Guid? UniqueDeviceID {
            get;
            set;
        }
        StudentConnectionState? ConnectionState {
            get;
            set;
        }
        bool? AnnotationsLocked {
            get;
            set;
        }
        SharedRegion? Region {
            get;
            set;
        }
        bool? Guest {
            get;
            set;
        }
    }
}
