/*
 * Binds a desktop student annotation view to its place in a multi-user session. Assignment
 * messages for this device set the view's region and name, read its lock state from the session
 * and announce its visibility with a StudentDeviceVisibleMessage. Lock messages are matched by
 * that name, so they take effect only after an assignment. Both handlers are registered in the
 * constructor and removed in Dispose.
 */
using Lightwave.Core;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Device;

namespace garviNo.Desktop
{
    public class DesktopStudentAnnotationDevicePresenter : StudentAnnotationDevicePresenter
    {
        #region Constructor

        public DesktopStudentAnnotationDevicePresenter(IStudentAnnotationDeviceView view, IDeviceTransceiver transceiver) :
            base(view,transceiver)
        {
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<StudentDeviceAssignmentMessage>(HandleStudentDeviceAssignmentMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<StudentDeviceLockMessage>(HandleStudentDeviceLockMessage);
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Lock state and visibility are read from the session using the newly assigned name, so
        /// the view starts in the session's current state without waiting for the next lock
        /// message.
        /// </summary>
        private void HandleStudentDeviceAssignmentMessage(StudentDeviceAssignmentMessage assignmentMsg)
        {
            if (assignmentMsg.DeviceId == DeviceMessenger.DeviceId)
            {
                var multiUserSession = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>();
                View.Region = assignmentMsg.AssignedRegion;
                View.MultiUserName = assignmentMsg.AssignedName;
                View.IsAnnotationLocked = multiUserSession.IsDeviceLocked(View.MultiUserName);
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                    new StudentDeviceVisibleMessage { MultiUserName = View.MultiUserName, IsVisible = multiUserSession.IsDeviceVisible(View.MultiUserName) });
            }
        }

        private void HandleStudentDeviceLockMessage(StudentDeviceLockMessage lockMsg)
        {
            // Matched by multi-user name rather than device id, so any lock message naming this
            // view's user applies to it.
            if (lockMsg.MultiUserName == View.MultiUserName)
            {
                View.IsAnnotationLocked = lockMsg.IsLocked;
            }
        }
        #endregion

        /// <summary>
        /// Passes the end of the session straight to the view.
        /// </summary>
        public override void HandleSessionEnded()
        {
            View.HandleMultiUserSessionEnded();
        }

        public override void Dispose()
        {
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<StudentDeviceAssignmentMessage>(HandleStudentDeviceAssignmentMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<StudentDeviceLockMessage>(HandleStudentDeviceLockMessage);
            base.Dispose();
        }
    }
}
