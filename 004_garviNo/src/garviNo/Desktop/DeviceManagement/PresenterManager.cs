/*
 * Hands out desktop presenters for each screen and device and keeps most of them for reuse. Zone,
 * end-class, favorites, multi-user and status-bar presenters are cached singletons: the first
 * Create call builds one, and later calls rebind it to the new view and device messenger.
 * Presenter-device and student-annotation presenters are kept per device in dictionaries, replaced
 * on each Create and dropped by RemovePresenter. Teach-class, select-class and notes presenters
 * are new on every call and are not stored. Separately, a router subscription made in the
 * constructor records the last active zone page from PageActiveDeviceMessage.
 */
using System.Collections.Generic;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using garviNo.Device;
using Lightwave.Core;
using garviNo.Device.DeviceMessages;
using static garviNo.Device.ControlMap;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;

namespace garviNo.Desktop.DeviceManagement
{
    /// <summary>
    /// Manages the presenters on the desktop
    /// </summary>
    public class PresenterManager : IPresenterManager
    {
        /// <summary>
        /// Stored as the int value of the PageId and updated only for the pages listed in
        /// HandlePageActiveMessage.
        /// </summary>
        public int LastZonePage { get; set; }
        public LogicalClass LogicalClass { get; set; }

        /// <summary>
        /// Built on the first CreateLessonZonePresenter call and reused afterwards; exposed
        /// read-only so other code can reach the current instance.
        /// </summary>
        private LessonZonePresenterBase lessonZonePresenter = null;
        public LessonZonePresenterBase LessonZonePresenter { get { return lessonZonePresenter; } }
        private QuestionZonePresenterBase questionZonePresenter = null;
        private ResultsZonePresenterBase resultsZonePresenter = null;
        private MultiUserControlPresenterBase multiUserControlPresenter = null;
        private EndClassPresenterBase endClassPresenter = null;
        private FavoritesPresenterBase favoritesPresenter = null;
        /// <summary>
        /// Keyed by device messenger, so each device has at most one presenter; a second Create for
        /// the same device overwrites the entry.
        /// </summary>
        private Dictionary<IDeviceTransceiver, PresenterDevicePresenter> presenterDevicePresenters = new Dictionary<IDeviceTransceiver, PresenterDevicePresenter>();
        private Dictionary<IDeviceTransceiver, StudentAnnotationDevicePresenter> studentAnnotationDevicePresenters = new Dictionary<IDeviceTransceiver, StudentAnnotationDevicePresenter>();
        private StatusBarPresenterBase statusBarPresenter = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public PresenterManager() : base()
        {
            // The subscription lasts as long as the router holds it, since nothing in this class
            // removes it.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<PageActiveDeviceMessage>(HandlePageActiveMessage);

            // These three are created eagerly with no view or messenger, so their Create methods
            // never build a new instance and always rebind this one instead.
            statusBarPresenter = new DesktopStatusBarPresenter(null, null);
            questionZonePresenter = new DesktopQuestionZonePresenter(null, null);
            resultsZonePresenter = new DesktopResultsZonePresenter(null, null);
        }

        /// <summary>
        /// CreateLessonZonePresenter
        /// </summary>
        /// <param name="view"></param>
        /// <param name="deviceMessenger"></param>
        /// <returns></returns>
        public LessonZonePresenterBase CreateLessonZonePresenter(ILessonZoneView view, IDeviceTransceiver deviceMessenger)
        {
            // On reuse the same instance gets the new messenger and view. The as-cast is needed to
            // reach View and succeeds because only DesktopLessonZonePresenter is ever stored here.
            if (lessonZonePresenter == null)
                lessonZonePresenter = new DesktopLessonZonePresenter(view, deviceMessenger);
            else
            {
                lessonZonePresenter.DeviceMessenger = deviceMessenger;
                (lessonZonePresenter as DesktopLessonZonePresenter).View = view;
            }
            return lessonZonePresenter;
        }

        /// <summary>
        /// Same build-once-then-rebind pattern: the second and later calls swap in the new view and
        /// messenger on the cached instance.
        /// </summary>
        public MultiUserControlPresenterBase CreateMultiUserControlPresenter(IMultiUserControlView view, IDeviceTransceiver deviceMessenger)
        {
            if (multiUserControlPresenter == null)
                multiUserControlPresenter = new DesktopMultiUserControlPresenter(view, deviceMessenger);
            else
            {
                multiUserControlPresenter.DeviceMessenger = deviceMessenger;
                multiUserControlPresenter.View = view;
            }
            return multiUserControlPresenter;
        }

        /// <summary>
        /// CreateStudentAnnotationDevicePresenter
        /// </summary>
        /// <param name="view"></param>
        /// <param name="deviceMessenger"></param>
        /// <returns></returns>
        public StudentAnnotationDevicePresenter CreateStudentAnnotationDevicePresenter(IStudentAnnotationDeviceView view, IDeviceTransceiver deviceMessenger)
        {
            // A new presenter is created on every call and stored in
            // studentAnnotationDevicePresenters, replacing any earlier one for the same device.
            studentAnnotationDevicePresenters[deviceMessenger] = new DesktopStudentAnnotationDevicePresenter(view, deviceMessenger);
            return studentAnnotationDevicePresenters[deviceMessenger];
        }

        /// <summary>
        /// Not cached: each call returns a fresh presenter that this class keeps no reference to.
        /// </summary>
        public TeachClassPresenterBase CreateTeachClassPresenter(ITeachClassView view, IDeviceTransceiver deviceMessenger)
        {
            return new DesktopTeachClassPresenter(view, deviceMessenger);
        }

        /// <summary>
        /// The cached DesktopEndClassPresenter is rebound to each new view and messenger rather
        /// than rebuilt.
        /// </summary>
        public EndClassPresenterBase CreateEndClassPresenter(IEndClassView view, IDeviceTransceiver deviceMessenger)
        {
            if (endClassPresenter == null)
                endClassPresenter = new DesktopEndClassPresenter(view, deviceMessenger);
            else
            {
                endClassPresenter.DeviceMessenger = deviceMessenger;
                endClassPresenter.View = view;
            }
            return endClassPresenter;
        }

        /// <summary>
        /// Same build-once-then-rebind pattern for the favorites presenter.
        /// </summary>
        public FavoritesPresenterBase CreateFavoritesPresenter(IFavoritesView view, IDeviceTransceiver deviceMessenger)
        {
            if (favoritesPresenter == null)
                favoritesPresenter = new DesktopFavoritesPresenter(view, deviceMessenger);
            else
            {
                favoritesPresenter.DeviceMessenger = deviceMessenger;
                favoritesPresenter.View = view;
            }
            return favoritesPresenter;
        }

        /// <summary>
        /// A new instance each call, like the notes and teach-class presenters.
        /// </summary>
        public SelectClassPresenterBase CreateSelectClassPresenter(ISelectClassView view, IDeviceTransceiver deviceMessenger)
        {
            return new DesktopSelectClassPresenter(view, deviceMessenger);
        }

        public NotesPresenterBase CreateNotesPresenter(INotesView view, IDeviceTransceiver deviceMessenger)
        {
            return new DesktopNotesPresenter(view, deviceMessenger);
        }

        /// <summary>
        /// Because the constructor already built this presenter, this call always rebinds it; the
        /// null branch only runs if the field is later cleared.
        /// </summary>
        public QuestionZonePresenterBase CreateQuestionZonePresenter(IQuestionZoneView view, IDeviceTransceiver deviceMessenger)
        {
            if (questionZonePresenter == null)
                questionZonePresenter = new DesktopQuestionZonePresenter(view, deviceMessenger);
            else
            {
                questionZonePresenter.DeviceMessenger = deviceMessenger;
                questionZonePresenter.View = view;
            }
            return questionZonePresenter;
        }

        /// <summary>
        /// Like the student-annotation case, any earlier presenter for this device is replaced by a
        /// new one.
        /// </summary>
        public PresenterDevicePresenter CreatePresenterDevicePresenter(IPresenterView view, IDeviceTransceiver deviceMessenger)
        {
            presenterDevicePresenters[deviceMessenger] = new PresenterDevicePresenter(view, deviceMessenger);
            return presenterDevicePresenters[deviceMessenger];
        }

        /// <summary>
        /// Rebinding here goes through Reconnect instead of setting DeviceMessenger and View
        /// directly as the other cached presenters do.
        /// </summary>
        public ResultsZonePresenterBase CreateResultsZonePresenter(IResultsZoneView view, IDeviceTransceiver deviceMessenger)
        {
            if (resultsZonePresenter == null)
                resultsZonePresenter = new DesktopResultsZonePresenter(view, deviceMessenger);
            else
                resultsZonePresenter.Reconnect(view, deviceMessenger);
            return resultsZonePresenter;
        }


        public void RemovePresenter(LessonZonePresenterBase p)
        {
        }

        public void RemovePresenter(TeachClassPresenterBase p)
        {		
        }

        public void RemovePresenter(EndClassPresenterBase p)
        {
        }

        public void RemovePresenter(FavoritesPresenterBase p)
        {
        }

        public void RemovePresenter(NotesPresenterBase p)
        {
        }

        public void RemovePresenter(MultiUserControlPresenterBase p)
        {
        }

        public void RemovePresenter(SelectClassPresenterBase p)
        {
        }

        public void RemovePresenter(StudentAnnotationDevicePresenter p)
        {
            // Finds the entry by presenter reference, since the caller has no key; a presenter not
            // in the dictionary is ignored.
            foreach (KeyValuePair<IDeviceTransceiver, StudentAnnotationDevicePresenter> kvp in studentAnnotationDevicePresenters)
            {
                if (kvp.Value == p)
                {
                    // The loop must stop right after Remove, because a modified dictionary
                    // invalidates the running enumerator and the next step of the foreach would
                    // throw.
                    studentAnnotationDevicePresenters.Remove(kvp.Key);
                    break;
                }
            }
        }

        public void RemovePresenter(PresenterDevicePresenter p)
        {
            // Same reverse lookup by presenter reference as for student-annotation presenters,
            // ending the loop right after the removal.
            foreach (KeyValuePair<IDeviceTransceiver, PresenterDevicePresenter> kvp in presenterDevicePresenters)
            {
                if (kvp.Value == p)
                {
                    presenterDevicePresenters.Remove(kvp.Key);
                    break;
                }
            }
        }

        public void RemovePresenter(QuestionZonePresenterBase p)
        {
        }

        public void RemovePresenter(ResultsZonePresenterBase p)
        {
        }

        /// <summary>
        /// The eagerly created status-bar presenter is rebound here to the view and messenger of
        /// each caller.
        /// </summary>
        public StatusBarPresenterBase CreateStatusBarPresenter(IStatusBarView view, IDeviceTransceiver deviceMessenger)
        {
            if (statusBarPresenter == null)
                statusBarPresenter = new DesktopStatusBarPresenter(view, deviceMessenger);
            else
            {
                statusBarPresenter.DeviceMessenger = deviceMessenger;
                statusBarPresenter.View = view;
            }
            return statusBarPresenter;
        }

        public void RemovePresenter(StatusBarPresenterBase p)
        {
        }

        /// <summary>
        /// Returns null rather than throwing when the device has no presenter.
        /// </summary>
        public PresenterDevicePresenter GetPresenterDevicePresenter(IDeviceTransceiver device)
        {
            PresenterDevicePresenter presenterDevicePresenter = null;

            if (presenterDevicePresenters.ContainsKey(device))
                presenterDevicePresenter = presenterDevicePresenters[device];

            return presenterDevicePresenter;
        }

        /// <summary>
        /// Returns null when no student-annotation presenter exists for the device.
        /// </summary>
        public StudentAnnotationDevicePresenter GetStudentAnnotationDevicePresenter(IDeviceTransceiver device)
        {
            StudentAnnotationDevicePresenter studentAnnotationDevicePresenter = null;

            if (studentAnnotationDevicePresenters.ContainsKey(device))
                studentAnnotationDevicePresenter = studentAnnotationDevicePresenters[device];

            return studentAnnotationDevicePresenter;
        }

        /// <summary>
        /// Only the page ids in the switch update LastZonePage; any other page leaves the last
        /// recorded value unchanged.
        /// </summary>
        public void HandlePageActiveMessage(PageActiveDeviceMessage pageActiveMsg)
        {
            PageId pageId = pageActiveMsg.PageId;

            switch (pageId)
            {
                case (PageId)4:
                case (PageId)15:
                case PageId.END_CLASS_VIEW:
                case (PageId)18:
                case (PageId)19:
                case (PageId)21:
                case (PageId)29:
                case (PageId)46:
                case (PageId)58:
                    // For example, a PageActiveDeviceMessage for END_CLASS_VIEW stores that
                    // PageId's int value, and a later message for an unlisted page keeps it.
                    LastZonePage = (int)pageId;
                    break;
            }
        }
    }
}
