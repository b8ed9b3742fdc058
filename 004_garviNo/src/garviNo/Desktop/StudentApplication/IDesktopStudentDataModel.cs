/*
 * Declares the desktop contract for student connections: a student entity is validated into a
 * Guid, identity and rejoin are confirmed by database id, and disconnects come either from the
 * student or with a reason code.
 */
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using PufferFish.Core.DataModel;
using PufferFish.Core.DataModel.Entities;
using System;

namespace garviNo.Desktop.StudentApplication
{
    public interface IDesktopStudentDataModel
    {
        void Init();

        ClassroomEntity GetActiveClassSession();

        void StudentInitiatedDisconnect(Guid id);

        void RequestStudentDisconnect(Guid id, StudentDisconnectReason reasonCode);

        Guid ValidateStudent(StudentEntity student);

        /// <summary>
        /// Names are passed by ref, so the implementation may replace the caller's strings.
        /// </summary>
        void FinalizeStudentConnectionWithDesktop(IMobileStudentDataModelClient student, ref string firstNameRef, ref string lastNameRef);

        void StudentConfirmedIdentity(Guid studentDatabaseID);

        void TeacherConfirmedStudentRejoin(Guid studentDatabaseID);

        void RegisterTeacher(IDeviceTransceiver teacher);
        void UnRegisterTeacher(IDeviceTransceiver teacher);

        void StartVerbalSession();

        bool IsJoinCodeRequired();
        bool IsStickerIDRequired();
    }
}
