/*
 * Drives the desktop side of starting a class. The constructor hooks three device-message handlers
 * onto the shared message router, and Dispose removes the same three. Each handler ignores
 * messages whose device id differs from this presenter's DeviceMessenger. A hand-picked course
 * overrides the logical class fetched from the course service, and every course change is shown
 * through SetLogicalClass, which also hands a non-null course to the session controller.
 * StartClass gives up if an API session is already running; otherwise it runs the base setup and
 * then tries to make this device the multi-user presenter before starting the teaching session.
 */
#region

using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.SRS;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using ButtonId = garviNo.Device.ControlMap.TeachClassButtonId;
using garviNo.Device.DeviceMessages;
using Lightwave.Core;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using SteamPunkMessaging;
using System;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace garviNo.Desktop
{
    /// <summary>
    /// Desktop Implementation of Teach Class Presenter.
    /// </summary>
    public class DesktopTeachClassPresenter : TeachClassPresenterBase
    {
        #region Fields
        /// <summary>
        /// Course chosen by hand, either from a select-class message or an anonymous course made by
        /// a button. Once non-null, logical-class requests re-show it instead of querying the
        /// course service.
        /// </summary>
        private CourseDTO currentUserSelectedCourse;
        /// <summary>
        /// First course from the last successful GetLogicalClass result. A failed lookup leaves the
        /// previous value in place.
        /// </summary>
        private CourseDTO logicalClass;
        /// <summary>
        /// Resolved in the constructor. Read for the licence, trial and API-session flags, and
        /// written by SetLogicalClass with the course being shown.
        /// </summary>
        private ISrsSessionController sessionController;
        
        /// <summary>
        /// Static, so the logger is resolved once when the type is initialised and is shared by
        /// every instance.
        /// </summary>
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof (DesktopTeachClassPresenter));
        #endregion

        /// <summary>
        /// This Ctor is used to create an client copy of the desktop Presenter, so
        /// there should not be any Commands executed inside here that would 
        /// affect the current teacher presenter.
        /// </summary>
        public DesktopTeachClassPresenter(ITeachClassView view, IDeviceTransceiver deviceMessenger)
            : base (view, deviceMessenger)
        {
            log.Debug("Creating instance of DesktopTeachClassPresenter");

            // Dispose resolves the router again and removes these same method groups. Delegate
            // equality compares target and method, so the removals match these additions.
            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

            messageRouter.AddHandler<RequestLogicalClassDeviceMessage>(HandleRequestLogicalClassDeviceMessage);
            messageRouter.AddHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            messageRouter.AddHandler<SelectClassDeviceMessage>(HandleSelectClassDeviceMessage);

            sessionController = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
        }

        #region methods
        public override void StartClass()
        {

            // Checked before any setup, so a running API session leaves base.StartClass, the
            // navigation and the session start all unexecuted.
            if (sessionController.IsApiSessionRunning)
            {
                log.Warn("Cannot start class because other process has started class");
                // need a message to let the user know that they can't start a class on the desktop
                View.HandleCantStartClass();
                return;
            }

            // Do Presenters setup here and call the base class
            base.StartClass();

            // Move our desktop app to the main screen when we have multiple monitors
            if (View != null)
            {
                View.NavigateToMainScreen();
            }

            // Display the logical class info, if it currently exists
            if (currentUserSelectedCourse != null)
            {
                // Re-applied after base setup so the view and the session controller's course
                // reflect the hand-picked course.
                SetLogicalClass(currentUserSelectedCourse);
            }

            // Find the presenter device presenter for our DeviceMessenger
            PresenterDevicePresenter presenterDevicePresenter = ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().GetPresenterDevicePresenter(DeviceMessenger);
            // With no device presenter for this messenger, or if MakePresenter returns false, the
            // class is set up but no teaching session is started.
            if (presenterDevicePresenter != null)
            {
                // Become our presenter
                if (ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().MakePresenter(presenterDevicePresenter))
                {
                    sessionController.StartTeachingSession();
                }
            }
        }

        public override void Dispose()
        {
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

            router.RemoveHandler<RequestLogicalClassDeviceMessage>(HandleRequestLogicalClassDeviceMessage);
            router.RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            router.RemoveHandler<SelectClassDeviceMessage>(HandleSelectClassDeviceMessage);

            base.Dispose();
        }
        #endregion

        #region handlers
        /// <summary>
        /// A message carrying a null SelectedCourse clears the hand-picked course. SetLogicalClass
        /// then shows the none text and leaves the session course unchanged.
        /// </summary>
        public void HandleSelectClassDeviceMessage(SelectClassDeviceMessage selectClassMsg)
        {
            // Only deal with select class Message for our Desktop app!!!!!
            if (DeviceMessenger.DeviceId == selectClassMsg.DeviceId)
            {
                currentUserSelectedCourse = selectClassMsg.SelectedCourse;
                SetLogicalClass(currentUserSelectedCourse);
            }
        }

        public void HandleRequestLogicalClassDeviceMessage(RequestLogicalClassDeviceMessage requestMsg)
        {
            // We only want to use the Logical Class information if we have not
            // already selected a class by hand
            if (DeviceMessenger.DeviceId == requestMsg.DeviceId)
            {
                // The course service is queried only while nothing has been picked by hand.
                if (currentUserSelectedCourse == null)
                {
                    log.Debug("Handling request for logical class");
                    CourseListServiceResult result = ApplicationContainer.Instance.ResolveConcrete<ICourseService>().GetLogicalClass();
                    // The result needs all three conditions to count. Of several returned courses
                    // only the first is used, e.g. three courses yield Courses[0].
                    if ((result.Success)
                        && (result.Courses != null)
                        && (result.Courses.Count > 0))
                    {
                        // Update the logical class
                        logicalClass = result.Courses[0];
                        SetLogicalClass(logicalClass);
                    }
                    else
                    {
                        log.Debug("No logical class found");
                        // The view is told nothing was found, but logicalClass keeps whatever an
                        // earlier request stored.
                        View.SetNoLogicalClassFound();
                    }
                }
                else
                {
                    // Else we already have a logical class, re-set it
                    SetLogicalClass(currentUserSelectedCourse);
                }
            }
        }

        public void HandleButtonClickDeviceMessage(ButtonClickDeviceMessage buttonClickMsg)
        {
            if (buttonClickMsg.DeviceId == DeviceMessenger.DeviceId)
            {
                // Both the page and the button must match. The raw uint id is cast to the button
                // enum for this comparison.
                if (buttonClickMsg.PageId == PageId.TeachSettings
                    && ButtonId.StartClass == (ButtonId)buttonClickMsg.ButtonId)
                {
                    log.Debug("Handling message to start class");

                    // The licence wins over trial mode. With neither flag set, the click is
                    // ignored without any message to the user.
                    if (sessionController.IsValidLicense)
                    {
                        StartClass();
                    }
                    else if (sessionController.IsTrialMode)
                    {
                        SendTrialEndedMessage();
                    }
                }
                else if (buttonClickMsg.PageId == PageId.TeachSettings && buttonClickMsg.ButtonId == (uint)ButtonId.LogicalClassButton)
                {
                    // Period is set to string.Empty so SetLogicalClass adds no period text for the
                    // anonymous course.
                    currentUserSelectedCourse = new CourseDTO {Name = DomainStrings.DesktopAnonymous, Period = string.Empty};
                    SetLogicalClass(currentUserSelectedCourse);
                }
                else if (buttonClickMsg.PageId == PageId.RosterManager && buttonClickMsg.ButtonId == (uint)ButtonId.EditRosterLogical)
                {
                    // Same anonymous course as the logical-class button, but it is not displayed
                    // here. It appears at the next StartClass or logical-class request.
                    currentUserSelectedCourse = new CourseDTO {Name = DomainStrings.DesktopAnonymous, Period = string.Empty};
                }
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Builds the three display strings and always pushes them to the view. A null course
        /// yields the none name with blank time and period.
        /// </summary>
        private void SetLogicalClass(CourseDTO course)
        {
            string className = DomainStrings.DesktopNone;
            string classPeriod = "";
            string classTime = "";

            if (course != null)
            {
                sessionController.TeachingSessionCourseDTO = course;

                className = course.Name;
                // Only an exact empty string skips the prefix. A null Period is not equal to
                // empty, so it gives the prefix plus a space. Period "3" gives the period word
                // followed by " 3".
                if (course.Period != string.Empty)
                {
                    classPeriod = DomainStrings.DesktopPeriod + " " + course.Period;
                }

                // Time source precedence is the upcoming recurrence, then the current one, then
                // the first item of Recurrences.
                if (course.UpcomingRecurrence != null && !string.IsNullOrEmpty(course.UpcomingRecurrence.StartTime))
                {
                    // TimeSpan.Parse throws FormatException on text it cannot read. "13:30" parses
                    // to 13 h 30 min.
                    TimeSpan timeSpan = TimeSpan.Parse(course.UpcomingRecurrence.StartTime);
                    // The ticks are placed on the minimum DateTime so that "t" prints only the
                    // time in the current culture, e.g. "1:30 PM" under en-US.
                    classTime = string.Format("{0:t}", new DateTime(timeSpan.Ticks));
                }
                else if (course.CurrentRecurrence != null && !string.IsNullOrEmpty(course.CurrentRecurrence.StartTime))
                {
                    TimeSpan timeSpan = TimeSpan.Parse(course.CurrentRecurrence.StartTime);
                    classTime = string.Format("{0:t}", new DateTime(timeSpan.Ticks));
                }
                else if (course.Recurrences != null)   // This case is just a fallback. On a desktop display, show whatever time we are given.
                {
                    // Only the first recurrence is looked at, and an empty collection leaves the
                    // time blank. An empty or null StartTime also leaves the time blank.
                    IEnumerator recurrenceIterator = course.Recurrences.GetEnumerator();
                    // The cast throws InvalidCastException if the first element is not a
                    // CourseRecurrenceDTO.
                    if (recurrenceIterator.MoveNext() && !string.IsNullOrEmpty(((CourseRecurrenceDTO) recurrenceIterator.Current).StartTime))
                    {
                        TimeSpan timeSpan = TimeSpan.Parse(((CourseRecurrenceDTO) recurrenceIterator.Current).StartTime);
                        classTime = string.Format("{0:t}", new DateTime(timeSpan.Ticks));
                    }
                }
            }

            // Runs even for a null course, so the view is always refreshed.
            View.SetLogicalClassInfo(className, classTime, classPeriod);
        }

        private void SendTrialEndedMessage()
        {
            log.Debug("Sending a message to end trial period");
            // The warning is raised through the router rather than the view. Its OK button handler
            // does nothing but return true.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                new GeneralPurposeErrorMessage()
                {
                    Title = DomainStrings.DesktopWarning,
                    ErrorMessage = DomainStrings.DesktopTrialEndedMessage,
                    FirstButtonText = DomainStrings.DesktopOk,
                    FirstButtonHandler = () => { return true; }
                }
                );
        }
        #endregion
    }
}
