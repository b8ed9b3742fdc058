/*
 * Shows the teacher's learning-management-system courses and loads the roster of the chosen course
 * into the session. LoadUI, called when the view model is created, and RefreshGroups fetch courses
 * from the session's LMS client and select the first one by default. SelectLmsCourse maps a course
 * name picked in the view to an id. ReciveUsersFromLms then fetches that course's users on a
 * background thread and broadcasts the result. If a refresh returns no courses, ReconectToLms
 * drops the connection and reopens the connect window. All windows are opened and closed through
 * messages on the router.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.Flow.Views;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;

namespace garviNo.Flow.ViewModels
{
    public class LMSConnectionGroupsViewModel : FlowViewModel
    {
        private bool noConectado;
        private bool conectado;
        private bool activo;
        private LMSCourse lmsCourseSelected;
        /// <summary>
        /// Session's LMS client captured by LoadUI or RefreshGroups; LoadUsersFromLms relies on it
        /// having been set.
        /// </summary>
        private ILMSClient client;

        /// <summary>
        /// Raw courses from the client; LoadUsersFromLms searches it to find the course object for
        /// lmsId.
        /// </summary>
        List<LMSCourse> CoursesList;
        List<LMSClassPack> ClassPackList;
        /// <summary>
        /// Id of the selected course; it is set to the first course on load and updated by
        /// SelectLmsCourse.
        /// </summary>
        private string lmsId;
        private string lmsname;
        private string tuser;
        private string user;
        private string tlogin;
        private string ldesconectar;
        private string tserverType;
        private string serverurl;
        private int servertype;
        private bool readOnly;
        private string courseLabel;
        private string confirmButton;
        private string classLabel;
        private string selectedLMSCourse;
        private string tusuarioActual;
        private string lcerrar;
        private bool areClasspacks;
        private string selectedLMSClassPack;
        /// <summary>
        /// This instance field hides the static router of the base class inside this class.
        /// </summary>
        private IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(NotificationCenterViewModel));

        public LMSConnectionGroupsViewModel()
        {
            // Runs after the base constructor has already loaded the localized strings.
            LoadUI();
            if (FlowBaseConfig.TouchMode)
            {
                IsTouchModeHeader = "headerAll touchMode";
            }
            else
            {
                IsTouchModeHeader = "headerAll";
            }

            // Created after LoadUI, so LoadUI must not touch the popup; RefreshGroups and
            // ReconectToLms do.
            this.PopUpViewModel = new PopUpViewModel
            {
            };
        }

        public string CourseLabel
        {
            get
            {
                return courseLabel;
            }
            set
            {
                SetProperty("CourseLabel", ref courseLabel, value);
            }
        }

        public string ConfirmButton
        {
            get
            {
                return confirmButton;
            }
            set
            {
                SetProperty("ConfirmButton", ref confirmButton, value);
            }
        }

        public string ClassLabel
        {
            get
            {
                return classLabel;
            }
            set
            {
                SetProperty("ClassLabel", ref classLabel, value);
            }
        }

        public int ServerType
        {
            get
            {
                return servertype;
            }
            set
            {
                SetProperty("ServerType", ref servertype, value);
            }
        }


        public string ServerURL
        {
            get
            {
                return serverurl;
            }
            set
            {
                SetProperty("ServerURL", ref serverurl, value);
            }
        }

        public bool NoConectado
        {
            get
            {
                return noConectado;
            }
            set
            {
                SetProperty<bool>("NoConectado", ref noConectado, value);
            }
        }
        public bool Conectado
        {
            get
            {
                return conectado;
            }
            set
            {
                SetProperty<bool>("Conectado", ref conectado, value);
            }
        }

        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                SetProperty<bool>("ReadOnly", ref readOnly, value);
            }
        }

        public bool Activo
        {
            get
            {
                return activo;
            }
            set
            {
                SetProperty<bool>("Activo", ref activo, value);
            }
        }

        public string tUser
        {
            get
            {
                return tuser;
            }
            set
            {
                SetProperty("tUser", ref tuser, value);
            }
        }

        public string tServerType
        {
            get
            {
                return tserverType;
            }
            set
            {
                // Raises the change under "ServerType", not "tServerType".
                SetProperty("ServerType", ref tserverType, value);
            }
        }

        public string UserName
        {
            get
            {
                return user;
            }
            set
            {
                SetProperty("UserName", ref user, value);
            }
        }

        public string lConectar
        {
            get
            {
                return tlogin;
            }
            set
            {
                SetProperty("lConectar", ref tlogin, value);
            }
        }

        public string lDesconectar
        {
            get
            {
                return ldesconectar;
            }
            set
            {
                SetProperty("lDesconectar", ref ldesconectar, value);
            }
        }
        public string SelectedLMSCourse
        {
            get
            {
                return selectedLMSCourse;
            }
            set
            {
                SetProperty("SelectedLMSCourse", ref selectedLMSCourse, value);
            }
        }

        public void testFunction()
        {
            int i = 0;
        }

        public string tUsuarioActual
        {
            get
            {
                return tusuarioActual;
            }
            set
            {
                SetProperty("tUsuarioActual", ref tusuarioActual, value);
            }
        }

        public string lCerrar
        {
            get
            {
                return lcerrar;
            }
            set
            {
                SetProperty("lCerrar", ref lcerrar, value);
            }
        }

        public bool AreClasspacks
        {
            get
            {
                return areClasspacks;
            }
            set
            {
                SetProperty("AreClasspacks", ref areClasspacks, value);
            }
        }

        public string SelectedLMSClassPack
        {
            get
            {
                return selectedLMSClassPack;
            }
            set
            {
                SetProperty("SelectedLMSClassPack", ref selectedLMSClassPack, value);
            }
        }

        private string _RefreshButton;
        public string RefreshButton
        {
            get { return _RefreshButton; }
            set { SetProperty(nameof(RefreshButton), ref _RefreshButton, value); }
        }

        #region PopUp   

        PopUpViewModel _popUpViewModel;
        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty(nameof(PopUpViewModel), ref _popUpViewModel, value); }
        }

        private bool _showAlert;
        public bool ShowAlert
        {
            get
            {
                return _showAlert;
            }
            set { SetProperty<bool>(nameof(ShowAlert), ref _showAlert, value); }
        }
        #endregion

        public void DisconnectFromLMS()
        {

        }

        public void SetModalMode(bool IsModelMode)
        {
            // Records on the session controller whether a modal window is showing.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = IsModelMode;
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();

        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            tUsuarioActual = rm.GetString("lms_con_grup_password");
            lConectar = rm.GetString("lms_con_grup_b_connect");
            lDesconectar = rm.GetString("lms_con_grup_b_disconnect");
            tUsuarioActual = rm.GetString("lms_con_grup_current_user");
            CourseLabel = rm.GetString("lms_con_grup_class");
            ClassLabel = rm.GetString("lms_con_grup_classpack");
            ConfirmButton = rm.GetString("lms_con_grup_confirm");
            RefreshButton = rm.GetString("license_info_button_refresh");

        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            if (msg.TouchMode == true)
            {
                IsTouchModeHeader = "headerAll touchMode";
            }
            else
            {
                IsTouchModeHeader = "headerAll";
            }
        }

        public override void Close()
        {
            // The window itself is closed by whoever handles this message.
            messageRouter.HandleMessage(new EventWindowsLMSConnectionGroupMessage()
            {
                Event = EventWindows.Close
            });
        }


        public System.Collections.Generic.IEnumerable<LMSCourseViewModel> LMSCourses
        {
            get
            {
                // Enumeration takes the lock lazily and holds it until iteration ends; LoadUI and
                // RefreshGroups assign a new list rather than editing the one being iterated.
                lock (this)
                {
                    foreach (LMSCourseViewModel k in lmsCourses)
                    {
                        yield return k;
                    }
                }
            }
        }

        public System.Collections.Generic.IEnumerable<LMSClassPackViewModel> LMSClassPack
        {
            get
            {
                lock (this)
                {
                    foreach (LMSClassPackViewModel k in lmsClassPack)
                    {
                        yield return k;
                    }
                }
            }
        }

        public System.Collections.Generic.List<LMSCourseViewModel> lmsCourses;
        public System.Collections.Generic.List<LMSClassPackViewModel> lmsClassPack;


        public void SelectLmsCourse(string Id)
        {

            // The JavaScript-encoded name is shown in the view, while the raw name is used for the
            // lookup below.
            selectedLMSCourse = HttpUtility.JavaScriptStringEncode(Id);
            lmsname = Id;
            RaisePropertyChanged("SelectedLMSCourse");
            foreach (var corus in lmsCourses)
            {
                // CompareTo is a culture-sensitive comparison against the stored Name; LoadUI
                // stores names raw, while RefreshGroups stores them JavaScript-encoded. If nothing
                // matches, lmsId keeps its previous value.
                if (corus.Name.CompareTo(lmsname) == 0)
                {
                    lmsId = corus.Id;
                    break;
                }

            }
        }


        public void SelectLmsClassPack(string Id)
        {
            int i = 0;
        }


        public void LoadUI()
        {
            // Both lists are reset before the connection check, so the enumerating properties
            // never hit null even when offline.
            lmsCourses = new System.Collections.Generic.List<LMSCourseViewModel>();
            lmsClassPack = new System.Collections.Generic.List<LMSClassPackViewModel>();

            // When not connected, the view shows empty lists and no client is captured.
            if (!FlowBaseConfig.Conect)
            {
                return;
            }
            CoursesList = new List<LMSCourse>();
            ClassPackList = new List<LMSClassPack>();
            client = ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient;

            //get connected info
            tUser = client.getLoggedUserName();

            CoursesList = client.getCourses();
            // The fetched courses are also stored on the session's client for other parts of the
            // application.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.Courses = CoursesList;
            if (CoursesList != null && CoursesList.Count > 0)
            {
                foreach (LMSCourse course in CoursesList)
                {
                    LMSCourseViewModel vm = new LMSCourseViewModel();
                    // The id is JavaScript-encoded for use in the page; the name is kept as is.
                    vm.Id = HttpUtility.JavaScriptStringEncode(course.Id);
                    vm.Name = course.Name;
                    lmsCourses.Add(vm);
                }
                // The first course becomes the default selection, so rosters can be loaded without
                // an explicit pick.
                selectedLMSCourse = lmsCourses[0].Name;
                lmsId = lmsCourses[0].Id;
                RaisePropertyChanged("SelectedLMSCourse");
                RaisePropertyChanged("LMSCourses");
                RaisePropertyChanged("tUser");

            }

        }


        public void RefreshGroups()
        {
            // The loading popup goes up first; it is hidden on both the success path and the
            // reconnect path.
            PopUpViewModel.ContentMessage = rm.GetString("mainvm_loading");
            PopUpViewModel.HeaderText = rm.GetString("mainvm_loading");
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
            PopUpViewModel.Show = true;
            ShowAlert = true;

            lmsCourses = new System.Collections.Generic.List<LMSCourseViewModel>();
            lmsClassPack = new System.Collections.Generic.List<LMSClassPackViewModel>();

            if (!FlowBaseConfig.Conect)
            {
                return;
            }
            CoursesList = new List<LMSCourse>();
            ClassPackList = new List<LMSClassPack>();
            client = ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient;

            //get connected info
            tUser = client.getLoggedUserName();

            CoursesList = client.getCourses();
            // An empty or missing course list is treated as a lost connection and triggers a full
            // reconnect.
            if (CoursesList == null || CoursesList.Count <= 0)
            {
                ReconectToLms();
            }
            else
            {

                ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.Courses = CoursesList;
                if (CoursesList != null && CoursesList.Count > 0)
                {
                    foreach (LMSCourse course in CoursesList)
                    {
                        LMSCourseViewModel vm = new LMSCourseViewModel();
                        vm.Id = HttpUtility.JavaScriptStringEncode(course.Id);
                        // Unlike LoadUI, the name is encoded here too.
                        vm.Name = HttpUtility.JavaScriptStringEncode(course.Name);
                        lmsCourses.Add(vm);
                    }
                    selectedLMSCourse = lmsCourses[0].Name;
                    lmsId = lmsCourses[0].Id;
                    RaisePropertyChanged("SelectedLMSCourse");
                    RaisePropertyChanged("LMSCourses");
                    RaisePropertyChanged("tUser");

                }

                PopUpViewModel.Show = false;
                ShowAlert = false;
            }
        }
        public void ReconectToLms()
        {
            // The client is disconnected before the reference is dropped, and the current course
            // is cleared so no stale course stays selected.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.disconnect();
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient = null;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse = null;
            FlowBaseConfig.Conect = false;
            messageRouter.HandleMessage(new DisconnectLmsMessage());

            messageRouter.HandleMessage(new EventWindowsLMSConnectionGroupMessage()
            {
                Event = EventWindows.Close
            });
            // After this window closes, the connect window is preloaded with OpenGroups set, so
            // the groups view can reopen after reconnecting.
            messageRouter.HandleMessage(new EventWindowsLmsConnectMessage()
            {
                Event = EventWindows.Preload
                ,OpenGroups=true
            });

            PopUpViewModel.Show = false;
            ShowAlert = false;
        }


        public void ReciveUsersFromLms()
        {
            // The roster call runs off the calling thread; the culture is copied so formatting and
            // resources match the UI.
            var t = new Thread(LoadUsersFromLms);
            t.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            // The UI culture is also set from CurrentCulture here.
            t.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            t.Start();
        }

        public void LoadUsersFromLms()
        {
            List<LMSUser> uReutrn = new List<LMSUser>();

            // Uses the client and lmsId left by the last load or selection; it runs on the
            // background thread.
            uReutrn = client.getUsers(lmsId);
            if (uReutrn == null || uReutrn.Count <= 0)
            {
                // An empty roster raises an EmptyRoster error popup and closes this window, and
                // nothing is stored on the session.
                messageRouter.HandleMessage(new ShowUsersManagementPopupMessage(FlowErrorCodes.EmptyRoster));
                messageRouter.HandleMessage(new EventWindowsLMSConnectionGroupMessage()
                {
                    Event = EventWindows.Close
                });
                return;
            }
            else
            {
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.Users = uReutrn;
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse = null;
                // The course with an Id equal to lmsId is looked up; lmsId comes from the view
                // model's encoded Id. If no course matches, lmsCourseSelected keeps its earlier
                // value, which may still be null.
                foreach (LMSCourse courses in CoursesList)
                {
                    if (lmsId == courses.Id)
                    {
                        lmsCourseSelected = courses;
                        break;
                    }
                }
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse = lmsCourseSelected;

                // Sent only after the users and course are stored on the session, so handlers can
                // read them.
                messageRouter.HandleMessage(new LoadandShowUsersFromLmsMessage());

            }
        }
    }
}
