/*
 * Lets the teacher send the current session's results to the connected LMS course. UpdateUI reads
 * the session held by the SessionController and decides whether upload is allowed. It stores that
 * decision in aviableUploadGrades and shows it through AreParticipants and tAdvice;
 * ChangeStringsLocalization runs it on construction and on each language change. saveOptions
 * starts a worker thread that calls the LMS client's uploadResults, passing three callbacks that
 * log progress and record the end status in resCode. The popup model is switched from a wait
 * message to a success or error message, and the error path's BackToReconnect tears down the LMS
 * connection only when resCode is -2.
 */
using System;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using System.Management.Instrumentation;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using FlowDomain;
using garviNo.FlowUtils.messages;
using System.Threading;
using AlraNia;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Besides the bindable properties, behaviour depends on aviableUploadGrades, resCode and the
    /// three upload delegates kept in fields.
    /// </summary>
    public class LmsUploadStudentGradesViewModel : FlowViewModel
    {
     
        private String tclaseActual;
        private String tdescripcion;
        private String tclassName;
        private String autoSaveDate;
        private String tsave;
        
        private String _tUsuarioActual;
        private String _tUser;
        private String _tAdvice;
        private String _TitleUploadLMS;
        private String _AreParticipants;
        private String _TextCheckPersonalReports;
        private String _TextCheckImages;
        private bool _Images;
        private bool _PersonalReports;
        private PopUpViewModel _popUpViewModel;
        private Boolean _showAlert;
        /// <summary>
        /// aviableUploadGrades is set true here, but ChangeStringsLocalization ends in UpdateUI,
        /// which recomputes it from the current session. PopUpViewModel is created after that call,
        /// which works because neither method touches the popup.
        /// </summary>
        public LmsUploadStudentGradesViewModel()
        {
            AreParticipants = "buttons connect";
            aviableUploadGrades = true;
            ChangeStringsLocalization();
            PopUpViewModel = new PopUpViewModel();
            IsTouchModeHeader = FlowBaseConfig.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public string tClaseActual
        {
            get
            {
                return this.tclaseActual;
            }
            set
            {
                this.SetProperty(ref this.tclaseActual, value, () => this.tClaseActual);
            }
        }
        public string tDescripcion
        {
            get
            {
                return this.tdescripcion;
            }
            set
            {
                this.SetProperty(ref this.tdescripcion, value, () => this.tDescripcion);
            }
        }

        public string tClassName
        {
            get
            {
                return this.tclassName;
            }
            set
            {
                this.SetProperty(ref this.tclassName, value, () => this.tClassName);
            }
        }

        /// <summary>
        /// Filled by UpdateUI with DateTime.Now.ToString(), formatted by the current culture, and
        /// passed to uploadResults as its third argument; whatever value it holds when the worker
        /// thread reads it is what gets sent.
        /// </summary>
        public String AutoSaveDate
        {
            get
            {
                return this.autoSaveDate;
            }
            set
            {
                this.SetProperty(ref this.autoSaveDate, value, () => this.AutoSaveDate);
            }
        }

        public String tSave
        {
            get
            {
                return this.tsave;
            }
            set
            {
                this.SetProperty(ref this.tsave, value, () => this.tSave);

            }
        }

        public String tUsuarioActual
        {
            get
            {
                return _tUsuarioActual;
            }
            set
            {
                this.SetProperty(ref _tUsuarioActual, value, () => this.tUsuarioActual);
            }
        }
        public string tUser
        {
            get
            {
                return _tUser;
            }

            set
            {
                this.SetProperty(ref _tUser, value, () => this.tUser);
            }
        }
        public string tAdvice
        {
            get
            {
                return _tAdvice;
            }
            set
            {
                this.SetProperty(ref _tAdvice, value, () => this.tAdvice);
            }
        }
        public string TitleUploadLMS
        {
            get
            {
                return _TitleUploadLMS;
            }
            set
            {
                this.SetProperty(ref _TitleUploadLMS, value, () => this.TitleUploadLMS);
            }
        }

        public string AreParticipants
        {
            get
            {
                return _AreParticipants;
            }
            set
            {
                this.SetProperty(ref _AreParticipants, value, () => this.AreParticipants);
            }
        }

        public string TextCheckPersonalReports
        {
            get { return _TextCheckPersonalReports; }
            set
            {

                this.SetProperty(ref _TextCheckPersonalReports, value, () => this.TextCheckPersonalReports);
            }
        }

        public string TextCheckImages
        {
            get { return _TextCheckImages; }
            set
            {
                this.SetProperty(ref _TextCheckImages, value, () => this.TextCheckImages);
            }
        }

        /// <summary>
        /// Images and PersonalReports are passed as the last two flags of uploadResults; UpdateUI
        /// resets both to true each time it runs, including after a language change.
        /// </summary>
        public bool Images
        {
            get { return _Images; }
            set
            {
                this.SetProperty(ref _Images, value, () => Images);
            }
        }
        public bool PersonalReports
        {
            get { return _PersonalReports; }
            set
            {
                this.SetProperty(ref _PersonalReports, value, () => PersonalReports);
            }
        }

        public PopUpViewModel PopUpViewModel {
            get { return _popUpViewModel; }
            set {
                this.SetProperty(ref _popUpViewModel, value, () => PopUpViewModel);
            }
        }
        public Boolean ShowAlert {
            get { return _showAlert; }
            set { this.SetProperty(ref _showAlert, value, () => ShowAlert); }
        }

       

        /// <summary>
        /// Writes the flag onto the SessionController resolved from ApplicationContainer; nothing
        /// is kept in this view model.
        /// </summary>
        public void SetModalMode(bool IsModelMode)
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = IsModelMode;
        }

        private Boolean areLmsParticipants = false;
        public Boolean AreLmsParticipants {
            get {
                return areLmsParticipants;
            }
            set {
                this.SetProperty(ref areLmsParticipants, value, () => AreLmsParticipants);
            }
        }
        /// <summary>
        /// Kept in fields during the upload; UploadGradesThread creates fresh instances on each run
        /// before handing them to uploadResults.
        /// </summary>
        private ILMSClient.UploadStart us;
        private ILMSClient.UploadUpdate uu;
        private ILMSClient.UploadEnd ue;

        /// <summary>
        /// Gate for saveOptions: UpdateUI sets it false when there is no usable course, no
        /// participants, or any participant lacking LMS identity, and true otherwise.
        /// </summary>
        private Boolean aviableUploadGrades;


        public void saveOptions()
        {
            // When upload is not allowed the call returns silently; the disabled look of the
            // button comes from AreParticipants, not from this check.
            if(!this.aviableUploadGrades) {
                return;
            }
            // uploadResults blocks, so it runs on a new thread; both culture properties of the
            // worker take the caller's CurrentCulture, so culture-dependent lookups and formatting
            // on the worker follow the caller.
            Thread t = new Thread(this.UploadGradesThread) {CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentCulture};
            t.Start();
        }
        private int resCode;

        private String courseId;
        /// <summary>
        /// Runs on the worker thread started by saveOptions and sets the popup and alert properties
        /// from that thread.
        /// </summary>
        public void UploadGradesThread()
        {
           
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            us = new ILMSClient.UploadStart(this.HandleUploadStart);
            uu = new ILMSClient.UploadUpdate(this.HandleUploadUpdate);
            ue = new ILMSClient.UploadEnd(this.HandleUploadEnd);



            // Shows a wait popup before the blocking call; header and body use the same resource
            // key.
            PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_exit_warining_saved");
            PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_exit_warining_saved");
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            PopUpViewModel.Show = true;
            ShowAlert = true;
            try
            {
                // Blocks until the client finishes; session.currentLmsCourse must be non-null
                // here, which UpdateUI checked when it enabled upload. The delegates let the
                // client report start, progress and end status back into this object.
                Boolean success = ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.uploadResults(session,
                                                                                                session.currentLmsCourse.Id, AutoSaveDate,
                                                                                                false, us, uu, ue,
                                                                                                PersonalReports, Images);


                if (success == true)
                {
                    // Show is cleared, the popup is refilled with the result text and shown again,
                    // replacing the wait message; accepting it calls BackToMenu, which only hides
                    // it.
                    PopUpViewModel.Show = false;
                    ShowAlert = false;
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("lms_up_upload_ok");
                    PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("lms_up_upload_ok_title");
                    PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
                    PopUpViewModel.ClickAcceptButtonCallback = BackToMenu;
                    PopUpViewModel.Show = true;
                    ShowAlert = true;

                }
                else
                {
                    PopUpViewModel.Show = false;
                    ShowAlert = false;
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("lms_up_upload_error");
                    PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("lms_up_upload_error_title");
                    PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
                    // On failure, accepting calls BackToReconnect, which disconnects only if
                    // HandleUploadEnd reported -2; for any other status it just hides the popup
                    // and the window stays open.
                    PopUpViewModel.ClickAcceptButtonCallback = BackToReconnect;
                    PopUpViewModel.Show = true;
                    ShowAlert = true;
                }

                // Tracked after both success and failure, but not when uploadResults throws,
                // because the catch skips this line.
                StatsManager.trackEvent("LMS", "UploadGrades",
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.getServerType().ToString());

            }
            catch(Exception)
            {
                // Setting -2 sends BackToReconnect down its disconnect branch directly, without
                // showing an error popup.
                resCode = -2;
                BackToReconnect();
            }
        }

        /// <summary>
        /// Used both as the error popup's accept callback and from the catch in UploadGradesThread.
        /// </summary>
        public void BackToReconnect()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
            if (resCode == -2)
            { 
                try
                {
                    // A failed disconnect is only logged and does not stop the teardown below.
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.disconnect();
                }
                catch (Exception ex)
                {
                    LogMgr.log(GetType().ToString(), "***** disconnect failed: " + ex.Message + " **** ");
                }
                // Clearing the client and course makes any later UpdateUI disable upload until a
                // reconnect sets a course again.
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient = null;
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse = null;
                FlowBaseConfig.Conect = false;
                // Messages go out in this order: announce the disconnect, close this window, then
                // open the connect window with OpenStudentGrades set.
                messageRouter.HandleMessage(new DisconnectLmsMessage());
                messageRouter.HandleMessage(new EventWindowsLmsUploadStudentGradesMessage() { Event = EventWindows.Close });
                messageRouter.HandleMessage(new EventWindowsLmsConnectMessage() { Event = EventWindows.Open, OpenStudentGrades = true });
            }
        }
        public void BackToMenu()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }


        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Ends with UpdateUI, so a language change also recomputes upload availability and resets
        /// both checkboxes to true; silentChange is ignored.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
             tUsuarioActual = rm.GetString("");
             tClaseActual = rm.GetString("lms_Up_current_roster");
             tDescripcion = rm.GetString("lms_up_session_name");
             tAdvice = rm.GetString("lms_up_warning_anon_participants");
             tSave = rm.GetString("lms_up_b_save");
             TitleUploadLMS = rm.GetString("lms_up_title");

            TextCheckPersonalReports = rm.GetString("lms_add_personal_studentReport");
            TextCheckImages = rm.GetString("lms_add_images_in_questions");
            UpdateUI();
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        private void HandleUploadStart()
        {
            LogMgr.log(GetType().ToString(), "***** HandleUploadStart **** ");
        }

        private void HandleUploadUpdate(Int32 progress)
        {
            LogMgr.log(GetType().ToString(), "***** HandleUploadUpdate " + progress + "& **** ");
        }
        private String resMessage;
        /// <summary>
        /// Called by the LMS client through the ue delegate; the resCode stored here is what
        /// BackToReconnect later compares with -2.
        /// </summary>
        private void HandleUploadEnd(Int32 endStatus, String message)
        {
            LogMgr.log(GetType().ToString(), "***** HandleUploadEnd: " + endStatus + " : " + message + "**** ");
            this.resMessage = message;
            this.resCode = endStatus;
        }



        /// <summary>
        /// The checks run in order and the first failing one wins: missing session or course data,
        /// then no participants, then any participant not fully linked to the LMS. Each failing
        /// case adds the disabled button class, sets tAdvice and clears aviableUploadGrades.
        /// </summary>
        public void UpdateUI()
        {
            PersonalReports = true;
            Images = true;
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession == null ||
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse == null
                || ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse.Name == null
                || ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse.Id == null)
            {
                // AutoSaveDate is refreshed even when upload ends up disabled.
                AutoSaveDate = DateTime.Now.ToString();
                tClassName = "----";
                this.courseId = "----";
                AreParticipants = "buttons connect questionBdisabled";
                tAdvice = FlowViewModel.rm.GetString("lms_up_warning_anon_participants");
                aviableUploadGrades = false;
                return;
            }

            AutoSaveDate = DateTime.Now.ToString();
            tClassName = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse.Name;
            this.courseId = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse.Id;

            System.Collections.Generic.IList<ITeachingSessionStudent> participants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants;
            if (participants.Count == 0)
            {
                AreParticipants = "buttons connect questionBdisabled";
                tAdvice = FlowViewModel.rm.GetString("lms_up_warning_anon_participants");
                aviableUploadGrades = false;
                return;
            }

            // A participant counts if it is anonymous, its IsMatched is 0, or its student lacks an
            // LMS membership id or user id. For example, with four participants where one is
            // anonymous and another has an empty LmsUserId, loggedAnon is 2 and the advice is
            // formatted with 2. Cast throws InvalidCastException if any entry is not a
            // FlowParticipant.
            int loggedAnon = participants.Cast<FlowParticipant>().Count(part => part.IsAnonymous || part.IsMatched == 0
                || (String.IsNullOrEmpty(part.getStudent().LmsCourseMembershipId)
                    || String.IsNullOrEmpty(part.getStudent().LmsUserId)));
            if(loggedAnon > 0)
            {
                AreParticipants = "buttons connect questionBdisabled";
                tAdvice = String.Format(FlowViewModel.rm.GetString("lms_up_warning_any_participants"), loggedAnon);
                aviableUploadGrades = false;
                return;
            }

            // Reached only when every participant is linked, so the button class loses its
            // disabled token.
            AreParticipants = "buttons connect";
            aviableUploadGrades = true;
            tAdvice = FlowViewModel.rm.GetString("lmsupld_press_save");
        }
        
        /// <summary>
        /// Only asks for the window to close; it does not hide the popup or reset any state.
        /// </summary>
        public override void Close()
        {
            messageRouter.HandleMessage(new EventWindowsLmsUploadStudentGradesMessage() { Event = EventWindows.Close });
        }
      
    }
}
