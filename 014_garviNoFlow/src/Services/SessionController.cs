/*
 * Runs a presentation session: it builds one FlowSession, connects the device manager and the vPad
 * manager, and registers one message-router handler per incoming message type, all in the
 * constructor. Device capability flags come from config and the current license and are copied
 * into public "disabled" fields that other code reads. A language change renames anonymous
 * participants and roster students into the new culture. Saving goes through three steps:
 * SaveSession opens a file dialog with windows blocked, the dialog callback starts a worker
 * thread, and that thread serializes currentSession and reports through the stored callback. A
 * report is sent only if the thread is still the most recent save thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Timers;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using FlowDomainDTO;
using OfficeOpenXml;

namespace garviNo.Flow.Services {
    public partial class SessionController {
        /// <summary>
        /// Resolved once per instance from the application container. The constructor registers
        /// every handler on this router, and every outgoing message in this class goes through it.
        /// </summary>
        private readonly garviNo.Cornerstone.Messaging.IMessageRouter _messageRouter = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<garviNo.Cornerstone.Messaging.IMessageRouter>();
        /// <summary>
        /// Localized strings, such as the anonymous-name prefix and the log text for splash
        /// statuses, are read through this manager, by default in the calling thread's UI culture.
        /// </summary>
        private ResourceManager _rm = new ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));
        public static int ParticipantInternalId;
        int TIMER_INTERVAL = 100;
        bool cont = true;

        public FlowSession currentSession;
        public FlowQuestion currentQuestion;
        public FlowQuestion prepareCurrentQuestion;
        public FlowStudent currentStudent;
        public FlowTestDefinition currentTest;
        public FlowTestDefinition loadedTest;

        FlowQuestion _qdef;
        public FlowDeviceCapability Capability;

        public int currentStudentIndex;
        FlowQuestion preparedQuestion;
        public bool IsFirstAdviseOfUsers = true;
        public bool IsFirstAdviseOfvPads = true;

        List<IStudent> OldRoster;

        public ILMSClient LmsClient;
        public bool allowAnonymousUsers;

        private readonly string _sessionId;
        private readonly string _sessionName;
        private readonly string _sessionDescription;
        public int NumberOfParticipants;
        public int NumParticipants { get; set; }
        public int NumberOfVpads;

        private static bool isHomeworkLoad;
        private static bool isloadSession;
        public string VpadSessionId;
        public string DMChannel;
        public List<UsersManagementStudentViewModel> UserManagementStudents = new List<UsersManagementStudentViewModel>();
        public bool IsModalWindowVisible = true;

        AvailableResponse _aviableResponse;

        INotificationCenter notificationCenter;
        public VPadManager vPadManager;
        public FlowDeviceManager flowDeviceManager;
        public List<NotificationViewModel> HistoryNotificationsOfSession = new List<NotificationViewModel>();

        private static readonly ILog Log =
            garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<garviNo.Cornerstone.Utility.ILogManager>().GetLogger(typeof(SessionController));


        /// <summary>
        /// Created and wired in the constructor but not started there. Its Elapsed event runs
        /// UpdateQuestionStats on a thread-pool thread, because no synchronizing object is set.
        /// </summary>
        System.Timers.Timer _countDownQuestion;

        string testAuthor = String.Empty;
        string testName = String.Empty;
        string testDescription = String.Empty;
        string testId = String.Empty;
        MemoryStream _memStream = new MemoryStream();

        public TimeSpan questiontime;
        public TimeSpan elapsedTime;
        public TimeSpan testTime;
        public TimeSpan testTimeToExport;
        public TimeSpan segundo = new TimeSpan(0, 0, 1);
        public TimeSpan add = new TimeSpan(0, 0, 11);

        bool _isAssistedAutomaticMode;
        int _automaticRegistrySeconds;
        string errorMessage = String.Empty;
        string participantJoinTextNotification = String.Empty;

        MemoryStream _tmpString;

        IFileExporter _fileExporterExporter;

        public bool ConstructedQuestionDisabled;
        public bool MultipleSelectQuestionDisbled;
        public bool NumericQuestionDisable;
        public bool ShorTextQuestionDisable;

        public bool TurningDevicesConnected = false;

        /// <summary>
        /// Holds the managed thread id of the most recently started save thread. SaveSessionThread
        /// compares its own id against this value before invoking _endSaveSession.
        /// </summary>
        int lastOperationThreadSaveSession;
        /// <summary>
        /// Save completion callback. The bool is true on failure: success reports (false, None) and
        /// any exception reports (true, FileError).
        /// </summary>
        Action<bool, FlowErrorCodes> _endSaveSession;

        IExport _exporter;
        Action _endHTMLExportCallback;
        Action _endExcelExportCallback;
        Action _aceptExportCallback;
        Action<bool, FlowErrorCodes> _endTestExportCallback;

        int lastOperationThreadIdTest;

        FlowTestDefinition _testDefinition;
        FlowQuestion _questionToStart;
        FlowQuestion _currentStartingImpromptuQuestion;
        List<string> _internalIdsForDM;


        bool _sessionNeedsRestart;

        Action _anonymousParticipantCallback;
        Action<FlowStudent, FlowParticipant> _matchParticipantCallback;
        Action<FlowParticipant> _unmatchParticipantCallback;

        Action _callBackUserManagement;

        bool _connectionSuccesfull;
        Action<FlowStudent, bool> _addStudentCallback;

        Thread _processResponseThread;
        Thread _assistedRegistryThread;

        Action _callbackSelfRegistration;

        /// <summary>
        /// Holds the UI culture in effect before the last ChangeLanguageMessage.
        /// UpdateStudentsDefaultNames uses it to recognize names built in the old language.
        /// </summary>
        CultureInfo _previousUICulture;

        public SessionController() {
            _sessionId = "1";
            // The session name includes the entry assembly version, so it changes with each
            // release (the calling assembly's where no program started the process). The session id
            // is always "1".
            _sessionName = "Flow Session " + (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            _sessionDescription = String.Empty;
            // The session exists from construction on. Handlers registered below may therefore
            // touch it before StartSession has connected any device.
            this.currentSession = new FlowSession(_sessionId, _sessionName, _sessionDescription);

            // Capability starts from the configured device capabilities only. The license
            // adjustment is applied later, when a license or capability message arrives.
            Capability = new FlowDeviceCapability(FlowBaseConfig.DevicesCapabilities);
            _countDownQuestion = new System.Timers.Timer();
            _countDownQuestion.Elapsed += new ElapsedEventHandler(UpdateQuestionStats);
            // The interval is 950 milliseconds. AutoReset keeps its default, so once started the
            // timer fires repeatedly until it is stopped.
            _countDownQuestion.Interval = 950;

            // Each lambda just forwards the message to its handler. Because registration happens
            // in the constructor, every instance created adds its own full set of handlers to the
            // shared router.
            _messageRouter.AddHandler<SessionEndMessage>(msg => HandleSessionEndMessage(msg));
            _messageRouter.AddHandler<TeacherAttentionMessage>(msg => HandleTeacherAttentionMessage(msg));

            _messageRouter.AddHandler<VpadSessionInfoMessage>(msg => HandleVpadSessionInfoMessage(msg));
            _messageRouter.AddHandler<DmSessionInfoMessage>(msg => HandleDmSessionInfoMessage(msg));

            _messageRouter.AddHandler<FlowDeviceManagerConnectedMessage>(msg => HandleFlowDeviceManagerConnectedMessage(msg));

            _messageRouter.AddHandler<HWDeviceEventMessage>(msg => HandleHWDeviceEventMessage(msg));

            _messageRouter.AddHandler<ParticipantJoinsMessage>(msg => HandleParticipantJoinsMessage(msg));
            _messageRouter.AddHandler<ParticipantLeavesMessage>(msg => HandleParticipantLeavesMessage(msg));
            _messageRouter.AddHandler<ParticipantRegistrationMessage>(msg => HandleParticipantRegistrationMessage(msg));

            _messageRouter.AddHandler<StudentsDeleteAllMessage>(msg => HandleStudentsDeleteAllMessage(msg));

            _messageRouter.AddHandler<LoadandShowUsersFromLmsMessage>(msg => HandleLoadandShowUsersFromLmsMessage(msg));

            _messageRouter.AddHandler<SelfRegistryMessage>(msg => HandleSelfRegistryMessage(msg));

            _messageRouter.AddHandler<ShowNotificationMessage>(msg => HandleShowNotificationMessage(msg));

            _messageRouter.AddHandler<QuestionStartMessage>(msg => HandleQuestionStartMessage(msg));
            _messageRouter.AddHandler<TestStartMessage>(msg => HandleTestStartMessage(msg));
            _messageRouter.AddHandler<TestEndMessage>(msg => HandleTestEndMessage(msg));

            _messageRouter.AddHandler<StopQuestionCountDownMessage>(msg => HandleStopQuestionCountDownMessage(msg));
            _messageRouter.AddHandler<AddSecondsToCountMessage>(msg => HandleAddSecondsToCountMessage(msg));
            _messageRouter.AddHandler<RestartCountDownQuestionMessage>(msg => HandleRestartCountDownQuestionMessage(msg));

            _messageRouter.AddHandler<UrlQuestionLaunchRequestMessage>(msg => event_urlQuestionLaunchRequest(msg));
            _messageRouter.AddHandler<UrlQuestionPrepareRequestMessage>(msg => event_urlQuestionPrepareRequest(msg));
            _messageRouter.AddHandler<UrlClearRequestQuestionMessage>(msg => event_urlClearRequestQuestionMessage(msg));

            _messageRouter.AddHandler<DeleteResultsMessage>(msg => HandleDeleteResultsMessage(msg));

            _messageRouter.AddHandler<QuestionStatisticsUpdateEditQuestionMessage>(msg => HandleQuestionStatisticsUpdateEditQuestionMessage(msg));

            _messageRouter.AddHandler<CommentReceivedMessage>(msg => HandleCommentReceivedMessage(msg));
            _messageRouter.AddHandler<ResponseReceivedMessage>(msg => HandleResponseReceivedMessage(msg));
            _messageRouter.AddHandler<SendingResponsesToVpadMessage>(msg => HandleSendingResponsesToVpadMessage(msg));

            _messageRouter.AddHandler<RefreshReceivedMessage>(msg => HandleRefreshReceivedMessage(msg));
            _messageRouter.AddHandler<ParticipantsUpdatedMessage>(msg => HandleParticipantsUpdatedMessage(msg));

            _messageRouter.AddHandler<SessionLoadMessage>(msg => HandleSessionLoadMessage(msg));
            _messageRouter.AddHandler<SendingSessionResultsToVpadMessage>(msg => HandleSendingSessionResultsToVpadMessage(msg));
            _messageRouter.AddHandler<SessionLoadHomeWorkMessage>(msg => HandleSessionLoadHomeWorkMessage(msg));

            _messageRouter.AddHandler<ParticipantAuditStartMessage>(msg => HandleParticipantAuditStartMessage(msg));
            _messageRouter.AddHandler<ParticipantAuditEndMessage>(msg => HandleParticipantAuditEndMessage(msg));

            _messageRouter.AddHandler<TestLoadMessage>(msg => HandleTestLoadMessage(msg));

            _messageRouter.AddHandler<ApplicationExitMessage>(msg => HandleApplicationExitMessage(msg));

            _messageRouter.AddHandler<ChangeLanguageMessage>(msg => HandleChangeLanguageMessage(msg));
            _messageRouter.AddHandler<CurrentLicenseChangedMessage>(msg => HandleCurrentLicenseChangedMessage(msg));
            _messageRouter.AddHandler<SetCapabilitiesRestrictionsByDeviceMessage>(msg => HandleSetCapabilitiesRestrictionsByDeviceMessage(msg));
            _messageRouter.AddHandler<CancelProcessMessage>(msg => HandleCancelProcessMessage(msg));
        }

        /// <summary>
        /// Sets the flag and broadcasts it. It is paired with UnblockWindows, which the file-dialog
        /// callbacks call first thing when the dialog returns.
        /// </summary>
        private void BlockWindows() {
            IsModalWindowVisible = true;
            _messageRouter.HandleMessage(new ModalWindowsIsShowingMessage { Show = IsModalWindowVisible });
        }

        private void UnblockWindows() {
            IsModalWindowVisible = false;
            _messageRouter.HandleMessage(new ModalWindowsIsShowingMessage { Show = IsModalWindowVisible });
        }

        /// <summary>
        /// Any license change rebuilds capabilities from config. It passes the inverse of the
        /// license's EnableConstructedQuestionType flag, then refreshes the public disable fields.
        /// The message's contents are not read.
        /// </summary>
        private void HandleCurrentLicenseChangedMessage(CurrentLicenseChangedMessage msg) {

            Capability.ChangeCapability(FlowBaseConfig.DevicesCapabilities, !ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().EnableConstructedQuestionType);

            ApplyCapabilitiesRestrictions();
        }

        /// <summary>
        /// Does exactly the same work as the license-change handler, so both messages lead to an
        /// identical recomputation.
        /// </summary>
        private void HandleSetCapabilitiesRestrictionsByDeviceMessage(SetCapabilitiesRestrictionsByDeviceMessage msg) {

            Capability.ChangeCapability(FlowBaseConfig.DevicesCapabilities, !ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().EnableConstructedQuestionType);

            ApplyCapabilitiesRestrictions();
        }

        /// <summary>
        /// Copies each Capability flag unchanged into the matching public field, with no inversion.
        /// Callers must run ChangeCapability before this for the fields to reflect the new state.
        /// </summary>
        private void ApplyCapabilitiesRestrictions() {
            MultipleSelectQuestionDisbled = Capability.MaQuestions;
            NumericQuestionDisable = Capability.NuQuestions;
            ShorTextQuestionDisable = Capability.StQuestions;
            ConstructedQuestionDisabled = Capability.CoQuestions;
        }

        /// <summary>
        /// The old UI culture must be stored before it is overwritten, because the roster rename
        /// compares names against strings from the previous culture. Only the calling thread's
        /// cultures change. An unknown culture name makes the CultureInfo constructor throw before
        /// anything is renamed.
        /// </summary>
        private void HandleChangeLanguageMessage(ChangeLanguageMessage msg) {
            _previousUICulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(msg.lenguage);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(msg.lenguage);

            if (currentSession.Participants.Any())
                UpdateParticipantsDefaultNames();

            // Only roster students still carrying the anonymous default name are renamed, so real
            // first names on the roster are kept.
            if (currentSession.RosterStudents.Any())
                UpdateStudentsDefaultNames();
        }

        /// <summary>
        /// Every anonymous participant is renamed, whatever its current name. For example,
        /// StudentId 7 becomes the localized anonymous prefix, a space, then "7". A single
        /// ParticipantsUpdatedMessage follows the whole loop.
        /// </summary>
        private void UpdateParticipantsDefaultNames() {
            foreach (FlowParticipant p in currentSession.Participants) {
                if (p.IsAnonymous) {
                    p.Student.FirstName = _rm.GetString("sc_user_anon_name") + " " + p.Student.StudentId;
                }
            }

            _messageRouter.HandleMessage(new ParticipantsUpdatedMessage());
        }

        /// <summary>
        /// The old-culture name is rebuilt per student and compared exactly. A student 12 named
        /// "&lt;old prefix&gt; 12" becomes "&lt;new prefix&gt; 12", while a student renamed by hand
        /// keeps the name. The parameterless GetString reads the already-switched culture.
        /// </summary>
        private void UpdateStudentsDefaultNames() {
            foreach (FlowStudent Student in currentSession.RosterStudents) {
                if (Student.FirstName == _rm.GetString("sc_user_anon_name", _previousUICulture) + " " + Student.StudentId)
                    Student.FirstName = _rm.GetString("sc_user_anon_name") + " " + Student.StudentId;
            }

            _messageRouter.HandleMessage(new ParticipantsUpdatedMessage());
        }

        /// <summary>
        /// Linear scan that returns the first roster student with a matching InternalId, or null if
        /// none matches. The lock only excludes other code that locks the same RosterStudents list.
        /// </summary>
        public FlowStudent getStudentByInternalId(int internalId) {
            lock (currentSession.RosterStudents) {
                foreach (FlowStudent student in currentSession.RosterStudents) {
                    if (student.InternalId == internalId) {
                        return student;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Steps run in a fixed order. The device manager is created and its isConnected flag is
        /// read right away, then the vPad manager is created with the current culture name. The
        /// vPad session starts only if vPad connected. The session becomes ready if either side
        /// connected; if neither did, its status is left as it was.
        /// </summary>
        public void StartSession() {
            notificationCenter = ApplicationContainer.Instance.ResolveConcrete<INotificationCenter>();
            _messageRouter.HandleMessage(new SplashScreenChangeStatusMessage { newStatus = "splashscreen_l_preparing_devices" });

            flowDeviceManager = new FlowDeviceManager();
            Log.Debug("Connecting to DM...");

            var dmmessage = flowDeviceManager.isConnected ? "splashscreen_l_connected_dm" : "splashscreen_l_problem_dm";
            _messageRouter.HandleMessage(new SplashScreenChangeStatusMessage { newStatus = dmmessage });
            Log.Debug(_rm.GetString(dmmessage));

            _messageRouter.HandleMessage(new SplashScreenChangeStatusMessage { newStatus = "splashscreen_l_starting_vpad" });
            vPadManager = new VPadManager(Thread.CurrentThread.CurrentCulture.Name);
            Log.Debug("Connecting to vPad and starting a2a session");

            var vpadmessage = vPadManager.isConnected ? "splashscreen_l_connected_vpad" : "splashscreen_l_problem_vpad";
            _messageRouter.HandleMessage(new SplashScreenChangeStatusMessage { newStatus = vpadmessage });
            Log.Debug(_rm.GetString(vpadmessage));

            //Si los vpads están conectados, empezamos la sesion de vpads
            if (vPadManager.isConnected) {
                vPadManager.StartSession(currentSession, false);
            }

            if (vPadManager.isConnected || flowDeviceManager.isConnected) {
                Log.Debug("Starting session in DM:" + flowDeviceManager.isConnected + " VPAD:" + vPadManager.isConnected);
                currentSession.ChangeStatusToReady();
            }

            // Runs after vPadManager has been assigned, because UpdateUPnPStatus reads its session
            // ids.
            UpdateUPnPStatus();

            if (FlowBaseConfig.NewVersionAvailable) {
                ShowNewVersionNotification();
            }
        }

        /// <summary>
        /// Devices are marked unavailable before the device manager ends its session.
        /// EndSessionCallback makes them available again once that finishes. The session itself is
        /// set to ready straight away, without waiting for the callback.
        /// </summary>
        public void RestartSession() {
            Log.Debug("Restarting session in DM:" + flowDeviceManager.isConnected + " VPAD:" + vPadManager.isConnected);
            if(flowDeviceManager.isConnected)
            {
                _messageRouter.HandleMessage(new ResponseDevicesAvailabilityMessage { Available = false }); //block send start and test to devices
                flowDeviceManager.EndSessionWithCallback(EndSessionCallback);
            }
            currentSession.ChangeStatusToReady();
        }


        public void EndSessionCallback()
        {
            _messageRouter.HandleMessage(new ResponseDevicesAvailabilityMessage { Available = true });//Enable send start and test to devices
        }

        /// <summary>
        /// Expects StartSession to have already created flowDeviceManager. After ending both device
        /// sessions, it sends the participant counts with and without vPad as two tracking events.
        /// </summary>
        private void EndSession() {
            Log.Debug("Ending session..");
            currentSession.EndSession();
            if (flowDeviceManager.isConnected) {
                flowDeviceManager.EndSession();
            }

            if (vPadManager != null && vPadManager.isConnected) {
                vPadManager.EndSession();
            }

            StatsManager.trackEvent("SRS", "vPad users", currentSession.GetNumberOfParticipantsWithVpad().ToString());
            StatsManager.trackEvent("SRS", "Clicker users", currentSession.GetNumberOfParticipantsNoVpad().ToString());
        }

        /// <summary>
        /// With broadcast enabled, it announces the local session id when the local vPad session is
        /// connected. Otherwise it announces the friendly remote id and shows the no-local-service
        /// warning. With broadcast disabled, it stops any announcement.
        /// </summary>
        public void UpdateUPnPStatus() {
            if (FlowBaseConfig.Vpad_EnableBroadcast) {
                Log.Debug("Starting UPnP Server");
                if (vPadManager.isLocalSessionConnected())
                    UPnPController.getInstance().Announce(FlowBaseConfig.Vpad_SessionName, vPadManager.getLocalSessionId(), FlowBaseConfig.Vpad_IconIndex);
                else {
                    UPnPController.getInstance().Announce(FlowBaseConfig.Vpad_SessionName, vPadManager.getFriendlyRemoteSessionId(), FlowBaseConfig.Vpad_IconIndex);
                    ShowNoLocalVPadServiceNotification();
                }
            } else {
                UPnPController.getInstance().StopAnnouncement();
            }
        }

        /// <summary>
        /// The timestamp argument is the number of seconds since midnight, so 14:30:05 gives 52205.
        /// The download URL is passed as the single message argument.
        /// </summary>
        private static void ShowNewVersionNotification() {
            var notificationCenter = ApplicationContainer.Instance.ResolveConcrete<INotificationCenter>();
            var arguments = new List<string>();
            arguments.Add(FlowBaseConfig.NewVersionUrl);
            var icon = notificationCenter.INFO_ICON;
            notificationCenter.ShowMessage(
                "main_notif_download_update",
                15,
                icon,
                NotificationType.Others,
                (int)DateTime.Now.TimeOfDay.TotalSeconds,
                arguments, String.Empty);
        }

        private static void ShowNoLocalVPadServiceNotification() {
            var notificationCenter = ApplicationContainer.Instance.ResolveConcrete<INotificationCenter>();
            var icon = notificationCenter.WARN_ICON;
            notificationCenter.ShowMessage(
                "vpad_manager_vpad_service_is_not_working",
                15,
                icon,
                NotificationType.System,
                (int)DateTime.Now.TimeOfDay.TotalSeconds,
                null, String.Empty);
        }

        #region Load Save Session Methods

        /// <summary>
        /// Stores the callback before the dialog opens, so the worker thread started from the
        /// dialog callback can find it. Only .fls files are offered, and windows stay blocked until
        /// the dialog returns.
        /// </summary>
        public void SaveSession(Action<bool, FlowErrorCodes> callback) {
            _endSaveSession = callback;

            FlowFileFilterType fileFilterType = new FlowFileFilterType();
            fileFilterType.filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes>() { FlowFileFilterType.FlowFileFilterTypes.fls };
            string filetitle = _rm.GetString("sc_loadfile_bff_window_title");
            BrowseForFileConfig config = new BrowseForFileConfig(filetitle, String.Empty, fileFilterType, true, String.Empty);
            BlockWindows();
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(config, SaveSessionBrowseFileCallback);
        }

        /// <summary>
        /// A null or empty path means the dialog was cancelled. In that case only a cancel message
        /// is sent and no thread starts. Both cultures of the worker thread are set from the
        /// caller's CurrentCulture.
        /// </summary>
        public void SaveSessionBrowseFileCallback(String responseFile) {
            UnblockWindows();
            if (String.IsNullOrEmpty(responseFile)) {
                _messageRouter.HandleMessage(new CloseOrCancelledExportActionMessage());
                return;
            }
            var thread = new Thread(() => { SaveSessionThread(responseFile); });
            thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            thread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            thread.Start();

            lastOperationThreadSaveSession = thread.ManagedThreadId;
        }

        /// <summary>
        /// Participants are unmatched before the session is translated to a DTO, so the serialized
        /// state reflects that. Roster students are unmatched after the stream is built but before
        /// the file is written. Matching is then rebuilt by device id and by student id. An
        /// exception at any step skips every later step, rematching included.
        /// </summary>
        public void SaveSessionThread(String filePath) {
            try {
                foreach (FlowParticipant p in this.currentSession.Participants) {
                    UnMatchParticipantNotShow(p.InternalId);
                }

                FlowSessionTranslator translator = new FlowSessionTranslator();
                FlowSessionDTO sessionDto = translator.StoreEntity(currentSession);
                _memStream = sessionDto.ToXMLMemoryStream(sessionDto);

                foreach (FlowStudent s in this.currentSession.RosterStudents) {
                    UnMatchStudentNotShow(s.InternalId);
                }
                BaseFileUtils.SaveMemoryStreamToFile(_memStream, filePath);

                CheckMatchingByDeviceId();
                CheckMatchingByStudentId();

                StatsManager.trackEvent("Export", "Session", "Flow session");

                // This condition is true only when this thread is still the latest save thread and
                // a callback is set. An older save that finishes later therefore reports nothing.
                if (((this.lastOperationThreadSaveSession != System.Threading.Thread.CurrentThread.ManagedThreadId) || (_endSaveSession == null)) == false) {
                    _endSaveSession(false, FlowErrorCodes.None);
                }
            } catch (Exception) //problems saving file
            {
                // Applies the same latest-thread check as the success path, so a failure in a
                // superseded save is not reported either.
                if (((this.lastOperationThreadSaveSession != System.Threading.Thread.CurrentThread.ManagedThreadId) || (_endSaveSession == null)) == false) {
                    _endSaveSession(true, FlowErrorCodes.FileError);
                }
            }
        }

        /// <summary>
        /// Mirrors SaveSession, with the same .fls filter and a load-specific title. The dialog
        /// flag is false here, and the chosen path goes to LoadSessionBrowseFileCallback with
        /// windows blocked until it returns.
        /// </summary>
        private void HandleSessionLoadMessage(SessionLoadMessage msg) {
            FlowFileFilterType fileFilterType = new FlowFileFilterType();
            fileFilterType.filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes>() { FlowFileFilterType.FlowFileFilterTypes.fls };
            string filetitle = _rm.GetString("main_load_session_bff_window_title");
            BrowseForFileConfig config = new BrowseForFileConfig(filetitle, String.Empty, fileFilterType, false, String.Empty);
            BlockWindows();
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(config, LoadSessionBrowseFileCallback);
        }
        #endregion
    }
}
