/*
 * Lets a desktop device pick the course for a session from pages of courses in the current term.
 * The constructor subscribes to button-click and course-changed messages on the shared message
 * router, and Dispose removes the same two handlers. Init loads the course count and the first
 * page. Page buttons move pageIndex with wrap-around and reload the page starting at pageIndex
 * times the view's items per page. A slot or anonymous button stores the chosen course in
 * currentUserSelectedCourse and routes a SelectClassDeviceMessage carrying this device's id.
 */
using System;
using System.Linq;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
    public class DesktopSelectClassPresenter : SelectClassPresenterBase
    {
        #region NestedClasses

        private struct NavigationInfo
        {
            public Int32 DisplayedPageCount { get; set; }
            public Int32 DisplayedPageNumber { get; set; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Handlers are attached here, before Init has run, and stay attached until Dispose removes
        /// them.
        /// </summary>
        public DesktopSelectClassPresenter(ISelectClassView view, IDeviceTransceiver deviceMessenger)
            : base(view, deviceMessenger)
        {
            var messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.AddHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            messageRouter.AddHandler<CourseChangedMessage>(HandleCourseChangedMessage);
        }

        #endregion

        #region Constants/Fields

        private static ILog log =
            ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopSelectClassPresenter));

        /// <summary>
        /// Zero-based index of the page on display; the view is told pageIndex + 1 as the page
        /// number.
        /// </summary>
        private int pageIndex;
        /// <summary>
        /// Course count for the current term, used only to work out the page count. It keeps its
        /// previous value when the service call in Init fails.
        /// </summary>
        private int coursesCount;

        /// <summary>
        /// The page of courses on display; slot buttons index into its Courses list.
        /// </summary>
        private CourseListServiceResult courses;
        /// <summary>
        /// Last course chosen; SendSelectClassMessage sends whatever this holds at the time of the
        /// call.
        /// </summary>
        private CourseDTO currentUserSelectedCourse;

        #endregion

        #region Overridden Methods
        /// <summary>
        /// Always returns to the first page, so a repeat call, such as one after a course change,
        /// discards the current page position.
        /// </summary>
        public override void Init()
        {
            pageIndex = 0;
            IntServiceResult numberOfCourses = ApplicationContainer.Instance.ResolveConcrete<ICourseService>().GetNumberOfCoursesInCurrentTerm();
            if (numberOfCourses.Success)
            {
                coursesCount = numberOfCourses.Value;
            }
            else
            {
                log.Warn("Cannot get number of courses in current term: " + numberOfCourses.Message);
            }
            // The page count passed to the view is computed from the coursesCount read just above,
            // so the count must be loaded before the first page is shown.
            courses = GetClassesToShow(0);
            View.ShowSelectClassesPage(courses, 1, totalNumberOfPages());
        }

        public override void Dispose()
        {
            var router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            router.RemoveHandler<CourseChangedMessage>(HandleCourseChangedMessage);
            base.Dispose();
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// The router delivers clicks from every device and page, so the id checks limit this
        /// presenter to its own device's select-classes page. The admin and page buttons are
        /// matched first, and any other id goes to HandleSelectedClass.
        /// </summary>
        private void HandleButtonClickDeviceMessage(ButtonClickDeviceMessage buttonClickMsg)
        {
            if (buttonClickMsg.DeviceId == DeviceMessenger.DeviceId && buttonClickMsg.PageId == PageId.SelectClasses)
            {
                switch (buttonClickMsg.ButtonId)
                {
                    case ControlId.OpenAdmin:
                        LaunchWebAdmin();
                        break;
                    case ControlId.PageUp:
                        PageUp();
                        break;
                    case ControlId.PageDown:
                        PageDown();
                        break;
                    default:
                        HandleSelectedClass(buttonClickMsg.ButtonId);
                        break;
                }
            }
        }

        /// <summary>
        /// Re-running Init reloads the count and goes back to page one, so page offsets are
        /// recomputed from the fresh count.
        /// </summary>
        private void HandleCourseChangedMessage(CourseChangedMessage courseChangedMessage)
        {
            Init();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps a slot button to the matching entry of the page on display, slot 0 to 4. A press
        /// on a slot with no course on the page is ignored.
        /// </summary>
        private void HandleSelectedClass(int buttonId)
        {
            // The anonymous button needs no loaded page. It builds a course carrying the anonymous
            // display name and an empty period.
            if (buttonId == ControlId.Anonymous)
            {
                currentUserSelectedCourse = new CourseDTO { Name = DomainStrings.DesktopAnonymous, Period = string.Empty };
                SendSelectClassMessage();
            }
            else
            {
                // courses is null only before the first Init has loaded a page.
                if (courses == null)
                {
                    log.Warn("User selected class from null page, how can that be!");
                    return;
                }
                switch (buttonId)
                {
                    case ControlId.Select0:
                        // Each slot needs the page to hold more entries than the slot index. For
                        // example, a last page with 3 courses accepts Select0 to Select2 and
                        // ignores Select3 and Select4.
                        if (courses.Courses == null || courses.Courses.Count() <= 0) return;
                        currentUserSelectedCourse = courses.Courses[0];
                        break;
                    case ControlId.Select1:
                        if (courses.Courses == null || courses.Courses.Count() <= 1) return;
                        currentUserSelectedCourse = courses.Courses[1];
                        break;
                    case ControlId.Select2:
                        if (courses.Courses == null || courses.Courses.Count() <= 2) return;
                        currentUserSelectedCourse = courses.Courses[2];
                        break;
                    case ControlId.Select3:
                        if (courses.Courses == null || courses.Courses.Count() <= 3) return;
                        currentUserSelectedCourse = courses.Courses[3];
                        break;
                    case ControlId.Select4:
                        if (courses.Courses == null || courses.Courses.Count() <= 4) return;
                        currentUserSelectedCourse = courses.Courses[4];
                        break;
                }
                SendSelectClassMessage();
            }
        }

        private void SendSelectClassMessage()
        {
            // The message carries this device's id together with the chosen course.
            var selectClassMessage = new SelectClassDeviceMessage { DeviceId = DeviceMessenger.DeviceId };
            selectClassMessage.SelectedCourse = currentUserSelectedCourse;
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(selectClassMessage);
        }

        /// <summary>
        /// From the first page it wraps to the last. With 3 pages, pageIndex 0 becomes 2 and the
        /// view is told page 3 of 3.
        /// </summary>
        public override void PageUp()
        {
            if (pageIndex > 0)
                pageIndex--;
            else
                pageIndex = totalNumberOfPages() - 1;

            courses = GetClassesToShow(pageIndex * View.SelectClassItemsPerPage());
            View.ShowSelectClassesPage(courses, pageIndex + 1, totalNumberOfPages());
        }

        /// <summary>
        /// From the last page it wraps to the first, so with 3 pages pageIndex 2 becomes 0. With 5
        /// items per page, pageIndex 1 requests courses starting at offset 5.
        /// </summary>
        public override void PageDown()
        {
            if (pageIndex < totalNumberOfPages() - 1)
                pageIndex++;
            else
                pageIndex = 0;

            courses = GetClassesToShow(pageIndex * View.SelectClassItemsPerPage());

            View.ShowSelectClassesPage(courses, pageIndex + 1, totalNumberOfPages());
        }

        /// <summary>
        /// Ceiling of coursesCount over items per page. For example, 12 courses at 5 per page give
        /// 12 / 5 = 2, plus one for the remainder of 2, so 3 pages; 10 courses give exactly 2.
        /// </summary>
        int totalNumberOfPages()
        {
            // A view reporting zero items per page would make the division below throw, so that
            // case counts as a single page.
            if (View.SelectClassItemsPerPage() == 0)
            {
                return 1;
            }
            var itemsPerPage = View.SelectClassItemsPerPage();
            int totalNumberOfPages = coursesCount / itemsPerPage;

            if ((coursesCount % itemsPerPage) > 0)
                totalNumberOfPages++;

            return totalNumberOfPages;
        }

        private CourseListServiceResult GetClassesToShow(int startIndex)
        {
            // Asks the service for at most one page of courses starting at startIndex, using the
            // view's items per page as the count.
            CourseListServiceResult result = ApplicationContainer.Instance.ResolveConcrete<ICourseService>().GetCoursesInTimeOrder(startIndex, View.SelectClassItemsPerPage());
            if (!result.Success)
            {
                log.Warn("Fail to get classes from Database:" + result.Message);
                // On failure an empty result replaces the failed one, so callers always get an
                // object back. HandleSelectedClass still checks its Courses for null.
                result = new CourseListServiceResult();
            }
            return result;
        }

        /// <summary>
        /// Only posts a LaunchAdminClassManagementMessage on the router; the presenter does nothing
        /// else for the admin button.
        /// </summary>
        private static void LaunchWebAdmin()
        {
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new LaunchAdminClassManagementMessage());
        }
        #endregion
    }
}
