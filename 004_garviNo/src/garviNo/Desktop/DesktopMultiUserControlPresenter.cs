/*
 * Links the desktop to the monitor-control pages of one device for four student slots named "1" to
 * "4". Lock, visibility and zoom button presses from that device become messages on the
 * application's message router. The shared multi-user session is resolved once in the constructor
 * and is only read here, to work out each toggle's new state; changes go out as messages rather
 * than being written to the session. Activate subscribes to device-connection and button-click
 * messages and Deactivate removes them; Dispose calls Deactivate first, so neither handler stays
 * registered after disposal.
 */
using System;
using Lightwave.Core;

using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using static garviNo.Device.ControlMap;

namespace garviNo.Desktop
{
    public class DesktopMultiUserControlPresenter : MultiUserControlPresenterBase
    {
        /// <summary>
        /// Copy of the session's mode taken at construction. The getter returns this field, so only
        /// writes made through the setter reach both this field and the session.
        /// </summary>
        private MultiUserMode mode;
        /// <summary>
        /// Resolved once in the constructor; the all-students states and the per-student toggles
        /// query it for each student's current lock, visibility and zoom.
        /// </summary>
        private IMultiUserSession multiUserSession;
        public DesktopMultiUserControlPresenter(IMultiUserControlView view, IDeviceTransceiver deviceMessenger) : base(view, deviceMessenger) {
            multiUserSession = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>();
            mode = multiUserSession.MultiUserMode;
        }



        /// <summary>
        /// Not cached: each get and set resolves the session from the container again and passes
        /// the value straight through.
        /// </summary>
        public override bool UseFixedBackground
        {
            get { return ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().UseFixedBackground;}
            set { ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().UseFixedBackground = value;}
        }

        /// <summary>
        /// Summary of one flag across the four students: All when every student has it set, None
        /// when no student does, Mixed otherwise.
        /// </summary>
        public enum TristateMode {
            All, Mixed, None
        }

        public TristateMode LockAllState {
            get {
                // allLocked starts true and drops on the first unlocked student; anyUnlocked
                // starts true and drops on the first locked one, so it stays true only when no
                // student is locked. Example: students 1 and 3 locked leaves both flags false,
                // giving Mixed.
                bool allLocked = true;
                bool anyUnlocked = true;
                // Student names are the strings "1" through "4"; every all-students method here
                // walks the same fixed range.
                for (int i = 1; i <= 4; i++) {
                    if (multiUserSession.IsDeviceLocked(i.ToString())) {
                        anyUnlocked = false;
                    }
                    else {
                        allLocked = false;
                    }
                }
                if (allLocked) {
                    return TristateMode.All;
                } else if (anyUnlocked) {
                    return TristateMode.None;
                } else {
                    return TristateMode.Mixed;
                }
            }
        }

        public TristateMode ShowAllState {
            get {
                // Same scheme for visibility: allVisible falls on the first hidden student and
                // anyHidden falls on the first visible one, so None means no student is visible.
                bool allVisible = true;
                bool anyHidden = true;
                for (int i = 1; i <= 4; i++) {
                    if (multiUserSession.IsDeviceVisible(i.ToString())) {
                        anyHidden = false;
                    }
                    else {
                        allVisible = false;
                    }
                }
                if (allVisible) {
                    return TristateMode.All;
                } else if (anyHidden) {
                    return TristateMode.None;
                } else {
                    return TristateMode.Mixed;
                }
            }
        }

        /// <summary>
        /// The setter updates the cached field and then forwards the value to the session, so the
        /// two agree after any write made here.
        /// </summary>
        public override MultiUserMode MultiUserMode
        {
            get {
                return mode;
            }
            set {
                mode = value;
				ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().MultiUserMode = mode;
            }
        }

        /// <summary>
        /// Not filtered by device id: any connection message updates the count on the view, and it
        /// is dropped when no view is attached.
        /// </summary>
        private void HandleStudentDeviceConnectionMessage(StudentDeviceConnectionMessage studentDeviceConnectionMessage)
        {
            if (View != null) {
                View.NumberOfConnectedStudentDevices = studentDeviceConnectionMessage.NumberOfConnectedStudentDevices;
            }
        }

        private void HandleButtonClickDeviceMessage(ButtonClickDeviceMessage buttonMsg) {
            // Only clicks from this presenter's own device are handled; with no DeviceMessenger
            // every click is ignored.
            if (DeviceMessenger != null && buttonMsg.DeviceId == DeviceMessenger.DeviceId) {
                // The combined monitor-control page carries both lock and show buttons, while the
                // visible and zoom pages carry only their own per-student and all-students
                // buttons.
                if (buttonMsg.PageId == PageId.MonitorMonitorControl) {
                    string multiUserNameToToggle = null;
                    if (buttonMsg.ButtonId == MonitorControlButtonId.Student1Lock) {
                        multiUserNameToToggle = "1";
                    }
                    else if (buttonMsg.ButtonId == MonitorControlButtonId.Student2Lock) {
                        multiUserNameToToggle = "2";
                    }
                    else if (buttonMsg.ButtonId == MonitorControlButtonId.Student3Lock) {
                        multiUserNameToToggle = "3";
                    }
                    else if (buttonMsg.ButtonId == MonitorControlButtonId.Student4Lock) {
                        multiUserNameToToggle = "4";
                    }
                    if (multiUserNameToToggle != null) {
                        this.ToggleDeviceLock(multiUserNameToToggle);
                        // Cleared so that a lock click cannot reach the show check below with a
                        // name still set and toggle visibility as well; after this, only a show
                        // button can set the name again.
                        multiUserNameToToggle = null;
                    }

                    if (buttonMsg.ButtonId == MonitorControlButtonId.StudentAllLock) {
                        this.ToggleLockAll();
                    }

                    if (buttonMsg.ButtonId == MonitorControlButtonId.Student1Show) {
                        multiUserNameToToggle = "1";
                    }
                    else if (buttonMsg.ButtonId == MonitorControlButtonId.Student2Show) {
                        multiUserNameToToggle = "2";
                    }
                    else if (buttonMsg.ButtonId == MonitorControlButtonId.Student3Show) {
                        multiUserNameToToggle = "3";
                    }
                    else if (buttonMsg.ButtonId == MonitorControlButtonId.Student4Show) {
                        multiUserNameToToggle = "4";
                    }
                    if (multiUserNameToToggle != null) {
                        ToggleDeviceVisible(multiUserNameToToggle);
                    }
                    if (buttonMsg.ButtonId == MonitorControlButtonId.StudentAllShow) {
                        ToggleVisibilityAll();
                    }
                } else if (buttonMsg.PageId == PageId.MonitorMonitorControlVisible) {
                    string multiUserNameToToggle = null;
                    if (buttonMsg.ButtonId == MonitorVisibleControlButtonId.Student1Show) {
                        multiUserNameToToggle = "1";
                    }
                    else if (buttonMsg.ButtonId == MonitorVisibleControlButtonId.Student2Show) {
                        multiUserNameToToggle = "2";
                    }
                    else if (buttonMsg.ButtonId == MonitorVisibleControlButtonId.Student3Show) {
                        multiUserNameToToggle = "3";
                    }
                    else if (buttonMsg.ButtonId == MonitorVisibleControlButtonId.Student4Show) {
                        multiUserNameToToggle = "4";
                    }
                    if (multiUserNameToToggle != null) {
                        ToggleDeviceVisible(multiUserNameToToggle);
                    }
                    if (buttonMsg.ButtonId == MonitorVisibleControlButtonId.StudentAllShow) {
                        ToggleVisibilityAll();
                    }
                } else if (buttonMsg.PageId == PageId.MonitorMonitorControlZoom) {
                    string multiUserNameToToggle = null;
                    if (buttonMsg.ButtonId == MonitorZoomControlButtonId.Student1Zoom) {
                        multiUserNameToToggle = "1";
                    }
                    else if (buttonMsg.ButtonId == MonitorZoomControlButtonId.Student2Zoom) {
                        multiUserNameToToggle = "2";
                    }
                    else if (buttonMsg.ButtonId == MonitorZoomControlButtonId.Student3Zoom) {
                        multiUserNameToToggle = "3";
                    }
                    else if (buttonMsg.ButtonId == MonitorZoomControlButtonId.Student4Zoom) {
                        multiUserNameToToggle = "4";
                    }
                    if (multiUserNameToToggle != null) {
                        ToggleDeviceZoom(multiUserNameToToggle);
                    }
                    // The all-zoom and all-fit buttons set an explicit state for every student
                    // rather than toggling: zoom sends IsZoomed true to all, fit sends false.
                    if (buttonMsg.ButtonId == MonitorZoomControlButtonId.StudentAllZoom) {
                        ChangeZoomAll(true);
                    } else if (buttonMsg.ButtonId == MonitorZoomControlButtonId.StudentAllFit) {
                        ChangeZoomAll(false);
                    }
                }
            }
        }

        /// <summary>
        /// All locked unlocks every student; Mixed or None locks every one. Example: two of four
        /// locked is Mixed, so all four get locked.
        /// </summary>
        private void ToggleLockAll() {
            ChangeLockAll(LockAllState != TristateMode.All);
        }

        /// <summary>
        /// Sends one lock message per student with the same value, including students already in
        /// that state; the router is resolved again on each pass.
        /// </summary>
        private void ChangeLockAll(bool locked) {
            for (int i = 1; i <= 4; i++) {
                IMessageRouter mr = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                StudentDeviceLockMessage message = new StudentDeviceLockMessage();
                message.MultiUserName = i.ToString();
                message.IsLocked = locked;
                mr.HandleMessage(message);
            }
        }

        /// <summary>
        /// Shows all only when no student is visible; All or Mixed hides every student. Example:
        /// one of four visible is Mixed, so all four get hidden.
        /// </summary>
        private void ToggleVisibilityAll() {
            ChangeVisibilityAll(ShowAllState == TristateMode.None);
        }

        private void ChangeVisibilityAll(bool isVisible) {
            for (int i = 1; i <= 4; i++) {
                IMessageRouter mr = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                StudentDeviceVisibleMessage message = new StudentDeviceVisibleMessage();
                message.MultiUserName = i.ToString();
                message.IsVisible = isVisible;
                mr.HandleMessage(message);
            }
        }

        /// <summary>
        /// Posts four zoom messages with the same value, whatever each student's current zoom state
        /// is.
        /// </summary>
        private void ChangeZoomAll(bool isZoomed) {
            for (int i = 1; i <= 4; i++) {
                IMessageRouter mr = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                StudentDeviceZoomMessage message = new StudentDeviceZoomMessage();
                message.MultiUserName = i.ToString();
                message.IsZoomed = isZoomed;
                mr.HandleMessage(message);
            }
        }

        /// <summary>
        /// The message asks for the inverse of the session's current lock for that student; the
        /// change is applied by whatever handles the message on the router.
        /// </summary>
        private void ToggleDeviceLock(string multiUserNameToToggle) {
            IMessageRouter mr = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            StudentDeviceLockMessage message = new StudentDeviceLockMessage();
            message.MultiUserName = multiUserNameToToggle;
            message.IsLocked = !multiUserSession.IsDeviceLocked(multiUserNameToToggle);
            mr.HandleMessage(message);
        }

        /// <summary>
        /// Same pattern for visibility: requests the opposite of the session's current visibility
        /// for that student.
        /// </summary>
        private void ToggleDeviceVisible(string multiUserNameToToggle) {
            IMessageRouter mr = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            StudentDeviceVisibleMessage message = new StudentDeviceVisibleMessage();
            message.MultiUserName = multiUserNameToToggle;
            message.IsVisible = !multiUserSession.IsDeviceVisible(multiUserNameToToggle);
            mr.HandleMessage(message);
        }

        /// <summary>
        /// Same pattern for zoom, based on the session's IsDeviceZoomed for that student.
        /// </summary>
        private void ToggleDeviceZoom(string multiUserNameToToggle) {
            IMessageRouter mr = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            StudentDeviceZoomMessage message = new StudentDeviceZoomMessage();
            message.MultiUserName = multiUserNameToToggle;
            message.IsZoomed = !multiUserSession.IsDeviceZoomed(multiUserNameToToggle);
            mr.HandleMessage(message);
        }
        
        #region IDisposable Members
        /// <summary>
        /// Deactivate runs before base disposal so both router subscriptions are removed first.
        /// </summary>
        public override void Dispose()
        {
            this.Deactivate();
            base.Dispose();
        }
        
        #endregion

        #region IActivatable Members

        /// <summary>
        /// Base activation runs before subscribing; the two handlers stay registered until
        /// Deactivate removes the same method delegates.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<StudentDeviceConnectionMessage>(HandleStudentDeviceConnectionMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<StudentDeviceConnectionMessage>(HandleStudentDeviceConnectionMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
        }

        #endregion
    }
}
