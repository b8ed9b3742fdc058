/*
 * Backs the user-management window. It keeps two view lists, the class roster (students) and the
 * registered participants, rebuilt from the current session of the resolved SessionController, and
 * pushes them to an HTML view as JSON through ExecuteScriptFunction. User actions from the view
 * (select, edit a cell, match, unmatch, remove, clear, import, export, LMS connect) become
 * SessionController calls, and the results come back as callbacks or router messages. Most
 * handlers are registered only while the window is open: the Open event calls RefreshViewModel and
 * then EnableHandlers, and Close calls DisableHandlers. Confirmations, progress and errors all
 * share one PopUpViewModel whose accept and cancel callbacks are swapped for each prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Data;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using FlowDomain;
using Newtonsoft.Json;

namespace garviNo.Flow.ViewModels
{
    public class UsersManagementViewModel : FlowViewModel, IFileExporter
    {
        #region Fields
        /// <summary>
        /// Single popup shared by every prompt; each caller overwrites its type, texts and
        /// callbacks before showing it, so only the last prompt set up is answered.
        /// </summary>
        private PopUpViewModel _popUpViewModel; 
        /// <summary>
        /// Internal ids of the selected rows, captured by MatchParticipant right before it
        /// validates and requests a match.
        /// </summary>
        private List<int> _selectedStudents;
        private List<int> _selectedParticipants;
        /// <summary>
        /// String form of the InternalId of the one student row marked selected through
        /// SelectStudent, or null; used to deselect it when another row is picked.
        /// </summary>
        private string lastSelectedStudentId;
        private string lastSelectedParticipantId;
        /// <summary>
        /// View copies of the session roster and participants. Update methods replace them
        /// wholesale rather than editing them in place.
        /// </summary>
        private List<UMStudentData> _students;
        private List<UMParticipantData> _participants;
        /// <summary>
        /// Id of the row waiting for delete confirmation; it is cleared after the delete so a
        /// second accept does nothing.
        /// </summary>
        private string _idStudentSelected;
        private string _idParticipantSelected;
        /// <summary>
        /// Last channel text built from a DM session message; ChangeStringsLocalization only puts
        /// the no-channel text into Channel while this is empty.
        /// </summary>
        private string _actualChannel;
        /// <summary>
        /// Taken from ParticipantsUpdatedMessage.LoadedFromLms; while true, AddStudent does
        /// nothing.
        /// </summary>
        private bool _isLmsLoaded;
        public bool CSVLoaded;
        #endregion

        #region Properties
        /// <summary>
        /// Seeds the session id, channel and the two toggles from the current session and global
        /// config. The toggles are written to their backing fields, not through their setters, so
        /// construction does not start or stop self registration or add or remove anonymous
        /// participants.
        /// </summary>
        public UsersManagementViewModel()
        {
            _students = new List<UMStudentData>();
            _participants = new List<UMParticipantData>();
            var sesion = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            SessionId = sesion.SessionId;
            Channel = sesion.Channel;
            _enableAutoRegistry = sesion.EnableAutoRegistry;
            _allowAnonymousParticipants = FlowBaseConfig.AllowAnonUsers;
            _isRosterStudentIdSorted = false;
            _isRosterFirstNameSorted = false;
            _isRosterLastNameSorted = false;
            _isRosterDeviceIdSorted = false;
            IsConnected = FlowBaseConfig.Conect;
            // These two handlers stay registered for the object's lifetime, so the Open event and
            // device availability arrive even while the window is closed; the other handlers come
            // and go with EnableHandlers and DisableHandlers.
            messageRouter.AddHandler<EventWindowsUsersManagementMessage>(HandleEventWindowsUsersManagementMessage);
            messageRouter.AddHandler<ResponseDevicesAvailabilityMessage>(HandleResponseDevicesAvailabilityMessage);
            PopUpViewModel = new PopUpViewModel();
        }

        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty("PopUpViewModel", ref _popUpViewModel, value); }
        }

        private bool _showAlert;
        private bool _maximize;
        private bool _pinEnable;
        private string _sessionId;
        private string _channel;
        private string _sessionVpadText;
        private string _channelText;
        private int _numParticipants;
        private int _numStudents;
        private string _addStudentText;
        private string _usersManagementTitle;
        private string _participantsTitle;
        private string _studentsTitle;
        private string _selectedHeader;
        private string _editHeader;
        private string _statusHeader;
        private string _studentIdHeader;
        private string _firstNameHeader;
        private string _lastNameHeader;
        private string _deviceIdHeader;
        private bool _errorImport;
        private bool _errorImportGeneral;
        private bool _errorImportCSV;
        private bool _errorImportExcel;
        private string _excelStudentId;
        private string _excelFirstName;
        private string _excelLastName;
        private string _excelDeviceId;
        private string _importTitleError;
        private string _importErrorMessage;
        private string _importErrorMessageBody;
        private string _importErrorMessageExample;
        private string _errorMessage;
        private string _importExample;
        private bool _isConnected;
        private bool _excelImportError;
        private bool _isRosterStudentIdSorted;
        private bool _isRosterFirstNameSorted;
        private bool _isRosterLastNameSorted;
        private bool _isRosterDeviceIdSorted;

        private bool _isParticipantsIdSorted;
        private bool _isParticipantsFirstNameSorted;
        private bool _isParticipantsLastNameSorted;
        private bool _isParticipantsDeviceIdSorted;
        private bool _isParticipantsStatusSorted;

        //labels
        private string _allowAnonymousparticipantsLabel;
        private string _allowSelfRegistryLabel;
        private string _loadRosterButtonLabel;
        private string _connectToLMSButtonLabel;
        private string _disconnectToLMSButtonLabel;
        private string _loadFromCSVButtonLabel;
        private string _exportToStudentsCSVFileButtonLabel;
        private string _exportToParticipantsCSVFileButtonLabel;
        private string _clearRostersButtonLabel;
        private string _startAssistedRegistryButtonLabel;
        private string _clearParticipantsButtonLabel;
        private bool _enableAutoRegistry;
        private bool _isMainBlock;
        private bool _allowAnonymousParticipants;
        private string _exportParticipantsButton;
        private string _exportStudentsButton;
        private bool _disabledMatchingButton;
        private bool _IfNoDevice;

        /// <summary>
        /// Every bindable property raises change notification through SetProperty with its name as
        /// a literal string, so renaming a property means changing that string too.
        /// </summary>
        public bool ShowAlert { get { return _showAlert; } set { SetProperty("ShowAlert", ref _showAlert, value); } }
        public bool Maximize { get { return _maximize; } set { SetProperty("Maximize", ref _maximize, value); } }
        public bool PinEnable { get { return _pinEnable; } set { SetProperty("PinEnable", ref _pinEnable, value); } }
        public string SessionId { get { return _sessionId; } set { SetProperty("SessionId", ref _sessionId, value); } }
        public string Channel { get { return _channel; } set { SetProperty("Channel", ref _channel, value); } }
        public string SessionVpadText { get { return _sessionVpadText; } set { SetProperty("SessionVpadText", ref _sessionVpadText, value); } }
        public string ChannelText { get { return _channelText; } set { SetProperty("ChannelText", ref _channelText, value); } }
        public int NumParticipants { get { return _numParticipants; } set { SetProperty("NumParticipants", ref _numParticipants, value); } }
        public int NumStudents { get { return _numStudents; } set { SetProperty("NumStudents", ref _numStudents, value); } }
        public string AddStudentText { get { return _addStudentText; } set { SetProperty("AddStudentText", ref _addStudentText, value); } }
        public string UsersManagementTitle { get { return _usersManagementTitle; } set { SetProperty("UsersManagementTitle", ref _usersManagementTitle, value); } }
        public string ParticipantsTitle { get { return _participantsTitle; } set { SetProperty("ParticipantsTitle", ref _participantsTitle, value); } }
        public string StudentsTitle { get { return _studentsTitle; } set { SetProperty("StudentsTitle", ref _studentsTitle, value); } }
        public string SelectedHeader { get { return _selectedHeader; } set { SetProperty("SelectedHeader", ref _selectedHeader, value); } }
        public string EditHeader { get { return _editHeader; } set { SetProperty("EditHeader", ref _editHeader, value); } }
        public string StatusHeader { get { return _statusHeader; } set { SetProperty("StatusHeader", ref _statusHeader, value); } }
        public string StudentIdHeader { get { return _studentIdHeader; } set { SetProperty("StudentIdHeader", ref _studentIdHeader, value); } }
        public string FirstNameHeader { get { return _firstNameHeader; } set { SetProperty("FirstNameHeader", ref _firstNameHeader, value); } }
        public string LastNameHeader { get { return _lastNameHeader; } set { SetProperty("LastNameHeader", ref _lastNameHeader, value); } }
        public string DeviceIdHeader { get { return _deviceIdHeader; } set { SetProperty("DeviceIdHeader", ref _deviceIdHeader, value); } }
        public bool ErrorImport { get { return _errorImport; } set { SetProperty("ErrorImport", ref _errorImport, value); } }
        public bool ErrorImportGeneral { get { return _errorImportGeneral; } set { SetProperty("ErrorImportGeneral", ref _errorImportGeneral, value); } }
        public bool ErrorImportCSV { get { return _errorImportCSV; } set { SetProperty("ErrorImportCSV", ref _errorImportCSV, value); } }
        public bool ErrorImportExcel { get { return _errorImportExcel; } set { SetProperty("ErrorImportExcel", ref _errorImportExcel, value); } }
        public string ExcelStudentId { get { return _excelStudentId; } set { SetProperty("ExcelStudentId", ref _excelStudentId, value); } }
        public string ExcelFirstName { get { return _excelFirstName; } set { SetProperty("ExcelFirstName", ref _excelFirstName, value); } }
        public string ExcelLastName { get { return _excelLastName; } set { SetProperty("ExcelLastName", ref _excelLastName, value); } }
        public string ExcelDeviceId { get { return _excelDeviceId; } set { SetProperty("ExcelDeviceId", ref _excelDeviceId, value); } }
        public string ImportTitleError { get { return _importTitleError; } set { SetProperty("ImportTitleError", ref _importTitleError, value); } }
        public string ImportErrorMessage { get { return _importErrorMessage; } set { SetProperty("ImportErrorMessage", ref _importErrorMessage, value); } }
        public string ImportErrorMessageBody { get { return _importErrorMessageBody; } set { SetProperty("ImportErrorMessageBody", ref _importErrorMessageBody, value); } }
        public string ImportErrorMessageExample { get { return _importErrorMessageExample; } set { SetProperty("ImportErrorMessageExample", ref _importErrorMessageExample, value); } }
        public string ErrorMessage { get { return _errorMessage; } set { SetProperty("ErrorMessage", ref _errorMessage, value); } }
        public string ImportExample { get { return _importExample; } set { SetProperty("ImportExample", ref _importExample, value); } }
        public bool IsConnected { get { return _isConnected; } set { SetProperty("IsConnected", ref _isConnected, value); } }
        public bool ExcelImportError { get { return _excelImportError; } set { SetProperty("ExcelImportError", ref _excelImportError, value); } }

        //labels
        public string AllowAnonymousparticipantsLabel { get { return _allowAnonymousparticipantsLabel; } set { SetProperty("AllowAnonymousparticipantsLabel", ref _allowAnonymousparticipantsLabel, value); } }
        public string AllowSelfRegistryLabel { get { return _allowSelfRegistryLabel; } set { SetProperty("AllowSelfRegistryLabel", ref _allowSelfRegistryLabel, value); } }
        public string LoadRosterButtonLabel { get { return _loadRosterButtonLabel; } set { SetProperty("LoadRosterButtonLabel", ref _loadRosterButtonLabel, value); } }
        public string ConnectToLMSButtonLabel { get { return _connectToLMSButtonLabel; } set { SetProperty("ConnectToLMSButtonLabel", ref _connectToLMSButtonLabel, value); } }
        public string DisconnectToLMSButtonLabel { get { return _disconnectToLMSButtonLabel; } set { SetProperty("DisconnectToLMSButtonLabel", ref _disconnectToLMSButtonLabel, value); } }
        public string LoadFromCSVButtonLabel { get { return _loadFromCSVButtonLabel; } set { SetProperty("LoadFromCSVButtonLabel", ref _loadFromCSVButtonLabel, value); } }
        public string ExportToStudentsCSVFileButtonLabel { get { return _exportToStudentsCSVFileButtonLabel; } set { SetProperty("ExportToStudentsCSVFileButtonLabel", ref _exportToStudentsCSVFileButtonLabel, value); } }
        public string ExportToParticipantsCSVFileButtonLabel { get { return _exportToParticipantsCSVFileButtonLabel; } set { SetProperty("ExportToParticipantsCSVFileButtonLabel", ref _exportToParticipantsCSVFileButtonLabel, value); } }
        public string ClearRostersButtonLabel { get { return _clearRostersButtonLabel; } set { SetProperty("ClearRostersButtonLabel", ref _clearRostersButtonLabel, value); } }
        public string StartAssistedRegistryButtonLabel { get { return _startAssistedRegistryButtonLabel; } set { SetProperty("StartAssistedRegistryButtonLabel", ref _startAssistedRegistryButtonLabel, value); } }
        public string ClearParticipantsButtonLabel { get { return _clearParticipantsButtonLabel; } set { SetProperty("ClearParticipantsButtonLabel", ref _clearParticipantsButtonLabel, value); } }

        /// <summary>
        /// Setting this flips self registration on the SessionController and shows a loading popup
        /// until the controller's callback hides it.
        /// </summary>
        public bool EnableAutoRegistry
        {
            get { return _enableAutoRegistry; }
            set
            {
                // The branch below is chosen on the value stored before SetProperty runs, not on
                // the incoming value: when it was true, self registration is ended, otherwise it
                // is started.
                ShowProgress(string.Empty);
                
                if (_enableAutoRegistry)
                {
                    FlowBaseConfig.EnableSelfRegister = false;
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().EndSelfRegistration(() => HideLoading());
                }
                else
                {
                    FlowBaseConfig.EnableSelfRegister = true;
                    // The start callback rebuilds the student list before hiding the popup, so
                    // roster changes made while starting self registration show up.
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().StartSelfRegistration(() => HideLoadingUpdatingStudentsIfSelfRegisted());
                }
                
                // The new value is stored only after the controller call has been issued, so the
                // getter returns the old value until this line.
                SetProperty("EnableAutoRegistry", ref _enableAutoRegistry, value);
            }
        }
        public bool IsMainBlock { get { return _isMainBlock; } set { SetProperty("IsMainBlock", ref _isMainBlock, value); } }
        
        /// <summary>
        /// Unlike EnableAutoRegistry, this setter stores the value first and then branches on the
        /// new value: true adds anonymous participants, false removes them, each with a callback
        /// that refreshes the participant list and hides the loading popup.
        /// </summary>
        public bool AllowAnonymousParticipants
        {
            get { return _allowAnonymousParticipants; }
            set
            {
                SetProperty("AllowAnonymousParticipants", ref _allowAnonymousParticipants, value);
                ShowProgress(string.Empty);
                if (AllowAnonymousParticipants)
                {
                    FlowBaseConfig.AllowAnonUsers = true;
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().AddAnonymousParticipants(() => AnonymousParticipantsCallback());
                }
                else
                {
                    FlowBaseConfig.AllowAnonUsers = false;
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().RemoveAnonymousParticipants(() => AnonymousParticipantsCallback());
                }
            }
        }
        /// <summary>
        /// Callback for both the add and the remove anonymous-participants requests; it refreshes
        /// the participant view first so the list is current when the loading popup closes.
        /// </summary>
        public void AnonymousParticipantsCallback()
        {
            UpdateParticipants();
            HideLoading();
        }

        /// <summary>
        /// Closing a popup takes two flags: PopUpViewModel.Show and ShowAlert. Each hide path in
        /// this class clears both.
        /// </summary>
        public void HideLoading()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public void HideLoadingUpdatingStudentsIfSelfRegisted()
        {
            UpdateStudents();
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public string ExportParticipantsButton { get { return _exportParticipantsButton; } set { SetProperty("ExportParticipantsButton", ref _exportParticipantsButton, value); } }
        public string ExportStudentsButton { get { return _exportStudentsButton; } set { SetProperty("ExportStudentsButton", ref _exportStudentsButton, value); } }
        public bool DisabledMatchingButton { get { return _disabledMatchingButton; } set { SetProperty("DisabledMatchingButton", ref _disabledMatchingButton, value); } }
        public bool IfNoDevice { get { return _IfNoDevice; } set { SetProperty("IfNoDevice", ref _IfNoDevice, value); } }
        #endregion


        #region Handlers

        /// <summary>
        /// Open is ignored while Visible is already true, so a repeated Open neither reloads data
        /// nor registers handlers twice. Refresh runs before EnableHandlers, which sets Visible.
        /// Any event value not listed throws ArgumentOutOfRangeException.
        /// </summary>
        public void HandleEventWindowsUsersManagementMessage(EventWindowsUsersManagementMessage msg)
        {
            switch (msg.Event)
            {
                case EventWindows.Open:
                    if (Visible) return;

                    RefreshViewModel();
                    EnableHandlers();
                    break;
                case EventWindows.Minimice:
                    break;
                case EventWindows.Pin:
                    break;
                case EventWindows.Restore:
                    break;
                case EventWindows.Select:
                    break;
                case EventWindows.Close:
                    DisableHandlers();
                    break;
                case EventWindows.LockScreen:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A device-availability response toggles the blocking loading popup: available hides it,
        /// unavailable shows it with empty text.
        /// </summary>
        public void HandleResponseDevicesAvailabilityMessage(ResponseDevicesAvailabilityMessage msg)
        {
            if (msg.Available)
            {
                HideLoading();
            }
            else
            {
                ShowProgress(String.Empty);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the session id and DM channel from the controller. An empty or null channel sets
        /// IfNoDevice and is replaced by the localized no-channel text before both lists are
        /// rebuilt.
        /// </summary>
        public void RefreshViewModel()
        {

            SessionId = ApplicationContainer.Instance.ResolveConcrete<SessionController>().VpadSessionId;
            Channel = ApplicationContainer.Instance.ResolveConcrete<SessionController>().DMChannel;
            IfNoDevice = string.IsNullOrEmpty(Channel);
            if (IfNoDevice)
                Channel = rm.GetString("mainvm_dm_no_channel");
            UpdateParticipants();
            UpdateStudents();
        }

        /// <summary>
        /// Guarded by Visible so handlers are never added twice. Visible is set only after all
        /// twelve handlers are in place, and DisableHandlers removes the same set and clears it.
        /// </summary>
        public void EnableHandlers()
        {
            if (Visible) return;

            messageRouter.AddHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.AddHandler<ShowInstructionsPopupToImportRosterMessage>(HandleShowInstructionsPopupToImportRosterMessage);
            messageRouter.AddHandler<VpadSessionInfoMessage>(HandleVpadSessionInfoMessage);
            messageRouter.AddHandler<DmSessionInfoMessage>(HandleDmSessionInfoMessage);
            messageRouter.AddHandler<LoadsessionAndRefreshParticipantsListMessage>(HandleLoadsessionAndRefreshParticipantsListMessage);
            messageRouter.AddHandler<ParticipantLeavesThreadMessage>(HandleParticipantLeavesThreadMessage);
            messageRouter.AddHandler<EventWindowsLmsConnectMessage>(HandleEventWindowsLmsConnectMessage);
            messageRouter.AddHandler<EventWindowsLMSConnectionGroupMessage>(HandleEventWindowsLMSConnectionGroupMessage);
            messageRouter.AddHandler<DisconnectLmsMessage>(HandleDisconnectLmsMessage);
            messageRouter.AddHandler<ShowUsersManagementPopupMessage>(ShowUsersManagementPopupMessageHandler);
            messageRouter.AddHandler<IsOperationInProcessMessage>(HandleOperationIsProcessMessage);
            messageRouter.AddHandler<ModalWindowsIsShowingMessage>(HandleModalWindowsIsShowing);

            Visible = true;
        }

        public void DisableHandlers()
        {
            messageRouter.RemoveHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.RemoveHandler<ShowInstructionsPopupToImportRosterMessage>(HandleShowInstructionsPopupToImportRosterMessage);
            messageRouter.RemoveHandler<VpadSessionInfoMessage>(HandleVpadSessionInfoMessage);
            messageRouter.RemoveHandler<DmSessionInfoMessage>(HandleDmSessionInfoMessage);
            messageRouter.RemoveHandler<LoadsessionAndRefreshParticipantsListMessage>(HandleLoadsessionAndRefreshParticipantsListMessage);
            messageRouter.RemoveHandler<ParticipantLeavesThreadMessage>(HandleParticipantLeavesThreadMessage);
            messageRouter.RemoveHandler<EventWindowsLmsConnectMessage>(HandleEventWindowsLmsConnectMessage);
            messageRouter.RemoveHandler<EventWindowsLMSConnectionGroupMessage>(HandleEventWindowsLMSConnectionGroupMessage);
            messageRouter.RemoveHandler<DisconnectLmsMessage>(HandleDisconnectLmsMessage);
            messageRouter.RemoveHandler<ShowUsersManagementPopupMessage>(ShowUsersManagementPopupMessageHandler);
            messageRouter.RemoveHandler<IsOperationInProcessMessage>(HandleOperationIsProcessMessage);
            messageRouter.RemoveHandler<ModalWindowsIsShowingMessage>(HandleModalWindowsIsShowing);
            Visible = false;
        }
        /// <summary>
        /// The value is a CSS class string for the header; touch mode appends a second class.
        /// </summary>
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        /// <summary>
        /// Close, Minimize, Restore and SetPin do not act directly; they broadcast a window event
        /// through the router. For Close this comes back to
        /// HandleEventWindowsUsersManagementMessage, which unregisters the handlers.
        /// </summary>
        public override void Close()
        {
            messageRouter.HandleMessage(new EventWindowsUsersManagementMessage() { Event = EventWindows.Close });
        }

        public void Minimize()
        {
            messageRouter.HandleMessage(new EventWindowsUsersManagementMessage() { Event = EventWindows.Minimice });
        }

        /// <summary>
        /// Maximize is toggled before the message is built, so the message carries the new state.
        /// </summary>
        public void Restore()
        {
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsUsersManagementMessage() { Maximize = Maximize, Event = EventWindows.Restore });
        }

        public void SetPin()
        {
            PinEnable = !PinEnable;
            messageRouter.HandleMessage(new EventWindowsUsersManagementMessage() { Pin = PinEnable, Event = EventWindows.Pin });
        }
        /// <summary>
        /// IsMainBlock mirrors the global operation flag, and any open alert is dropped.
        /// </summary>
        public void HandleOperationIsProcessMessage(IsOperationInProcessMessage msg)
        {
            IsMainBlock = FlowBaseConfig.OperationInProcess;
            ShowAlert = false;
        }
        /// <summary>
        /// A modal window may block or unblock the main area only while no operation is in process,
        /// so closing a modal never lifts a block set by a running operation.
        /// </summary>
        public void HandleModalWindowsIsShowing(ModalWindowsIsShowingMessage msg)
        {
            if (!FlowBaseConfig.OperationInProcess)
                IsMainBlock = msg.Show;
        }
        /// <summary>
        /// An empty or null vPad id is shown as three dashes.
        /// </summary>
        public void HandleVpadSessionInfoMessage(VpadSessionInfoMessage msg)
        {
            SessionId = string.IsNullOrEmpty(msg.vPadId) ? "---" : msg.vPadId;
        }
        /// <summary>
        /// Joins the channel and device pairs into one display string. An empty value gives just
        /// the key, otherwise key:value.
        /// </summary>
        public void HandleDmSessionInfoMessage(DmSessionInfoMessage msg)
        {
            if (msg.ChannelsAndDevices != null && msg.ChannelsAndDevices.Count > 0)
            {
                Channel = string.Empty;
                // Each entry is prepended, so the result is in reverse order: entries A with empty
                // value then B with value x give "A, ", then "B:x, A, ", and after the trailing
                // two characters are cut, "B:x, A".
                foreach (var item in msg.ChannelsAndDevices)
                {
                    if (item.Value == string.Empty)
                        Channel = item.Key + ", " + Channel;
                    else
                        Channel = item.Key + ":" + item.Value + ", " + Channel;
                }
                Channel = Channel.Remove(Channel.Length - 2); //Remove the last comma and space
            }
            else
                Channel = rm.GetString("mainvm_dm_no_channel");
            
            // After the branch above Channel is either the joined list or the localized no-channel
            // text. So this is tested on the message itself, not on Channel.
            IfNoDevice = msg.ChannelsAndDevices == null || msg.ChannelsAndDevices.Count == 0;
            // Remembered so a later language change does not overwrite a real channel list with
            // the no-channel text.
            _actualChannel = Channel;
        }
        /// <summary>
        /// Rebuilds both lists from the session and then asks the view to recompute column widths.
        /// It also records whether the roster came from the LMS, which gates AddStudent.
        /// </summary>
        public void HandleParticipantsUpdatedMessage(ParticipantsUpdatedMessage msg)
        {
            NumParticipants = msg.NumberOfParticipants;
            _isLmsLoaded = msg.LoadedFromLms;
            UpdateStudents();
            UpdateParticipants();
            ExecuteScriptFunction("restartColumnWidth");
        }
        //Studens

        public void AddStudent()
        {
            // Manual adding is blocked while the roster is LMS-loaded; the controller invokes the
            // lambda with the new student and whether student ids were renumbered.
            if (!_isLmsLoaded)
                ApplicationContainer.Instance.ResolveConcrete<SessionController>()
                    .AddStudent((student, idsFixed) =>
                    {
                        AddStudentFinished(student, idsFixed);
                    });
        }

        /// <summary>
        /// When ids were fixed, other rows' ids may have changed, so the whole list is rebuilt from
        /// the session; otherwise the new row is appended locally and the list re-rendered.
        /// </summary>
        private void AddStudentFinished(FlowStudent student, bool studentIdsFixed)
        {
            _students.Add(new UMStudentData(student));
            if (studentIdsFixed)
                UpdateStudents();
            else
                updateUIStudentList();
        }

        /// <summary>
        /// Collects the ids of all selected rows under the lock and clears their selection, then
        /// asks the controller to remove them outside the lock. The view list itself is not edited
        /// here.
        /// </summary>
        public void RemoveSelectedStudents()
        {

            List<int> ids = new List<int>();
            lock (_students)
                foreach (var student in _students.Where(s => s.IsSelected))
                {
                    student.IsSelected = false;
                    ids.Add(student.InternalId);
                }

            ApplicationContainer.Instance.ResolveConcrete<SessionController>().RemoveStudents(ids);
        }

        /// <summary>
        /// Only stores the id and opens a confirmation; the removal happens in
        /// RemoveSelectedStudentById on accept, and cancel just closes the popup.
        /// </summary>
        public void RemoveSelectedStudents(string id)
        {
            _idStudentSelected = id;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
            PopUpViewModel.ContentMessage = rm.GetString("um_delete_student");
            PopUpViewModel.HeaderText = rm.GetString("um_delete_student_title");
            PopUpViewModel.ClickAcceptButtonCallback = () => RemoveSelectedStudentById();
            PopUpViewModel.ClickCancelButtonCallback = () => BackTo();
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Parses the stored id, so a non-numeric id throws FormatException. If the student being
        /// removed is selected and has a wrong id, the matching button is re-enabled, since
        /// RefreshStudents disabled it for that student.
        /// </summary>
        public void RemoveSelectedStudentById()
        {
            if (!string.IsNullOrEmpty(_idStudentSelected))
            {
                List<int> ids = new List<int>() { (Int32.Parse(_idStudentSelected)) };
                lock (_students)
                    foreach (var student in _students)
                        foreach (var id in ids)
                            if (student.InternalId == id && student.IsSelected && student.WrongId)
                            {
                                DisabledMatchingButton = false;
                            }
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().RemoveStudents(ids);
                _idStudentSelected = string.Empty;
                PopUpViewModel.Show = false;
                ShowAlert = false;
            }
        }

        /// <summary>
        /// Removes directly from the current session and broadcasts ParticipantsUpdatedMessage,
        /// whose handler, while registered, rebuilds both lists.
        /// </summary>
        public void RemoveStudent(FlowStudent student)
        {
            var f = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            f.RemoveStudent(student);
            messageRouter.HandleMessage(new ParticipantsUpdatedMessage());
        }

        /// <summary>
        /// Revalidates every student id with the controller. DisabledMatchingButton takes the
        /// WrongId of the last selected row in list order and is left unchanged when no row is
        /// selected. The whole list is then re-rendered.
        /// </summary>
        public void RefreshStudents()
        {
            lock (_students)
                foreach (var item in _students)
                {
                    item.WrongId = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().ValidateStudentId(item.StudentId);
                    if (item.IsSelected)
                        DisabledMatchingButton = item.WrongId;
                }

            updateUIStudentList();
        }

        /// <summary>
        /// Closes any progress popup and raises the import error view. The file type selects which
        /// error panel flag turns on; any other type leaves only ErrorImport set.
        /// ClickAcceptImportError clears these flags again.
        /// </summary>
        public void HandleShowInstructionsPopupToImportRosterMessage(ShowInstructionsPopupToImportRosterMessage msg)
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;

            ErrorMessage = msg.LineFail;
            ErrorImport = true;

            switch (msg.ErrorFileType)
            {
                case FlowFileFilterType.FlowFileFilterTypes.allFiles:
                ErrorImportGeneral = true;
                    break;
                case FlowFileFilterType.FlowFileFilterTypes.csv:
                ErrorImportCSV = true;
                    break;
                case FlowFileFilterType.FlowFileFilterTypes.xlsx:
                ErrorImportExcel = true;
                    break;

            }
            
        }
        /// <summary>
        /// Rebuilds the student view list from the session roster. Selected ids are captured under
        /// the lock before the list is replaced, so selection can be reapplied by id to the new
        /// rows.
        /// </summary>
        public void UpdateStudents()
        {
            List<int> selected;
            lock (_students)
                selected = _students.Where(s => s.IsSelected).Select(s => s.InternalId).ToList();

            _students = new List<UMStudentData>();
            List<IStudent> students = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.RosterStudents;
            // Each roster entry is cast to FlowStudent by the foreach, so an entry of another
            // IStudent type throws InvalidCastException.
            foreach (FlowStudent student in students)
            {

                var s = new UMStudentData(student);
                
                s.InternalId = student.InternalId;
                s.IsMatched = student.IsMatched;
                s.Editable = student.Editable;
                // A row is read-only when either LMS identifier is not the empty string, meaning
                // it is tied to an LMS membership.
                s.ReadOnly = student.LmsCourseMembershipId != string.Empty || student.LmsUserId != string.Empty;
                if (student.IsMatched.HasValue)
                    s.IsMatched = student.IsMatched;

                // An empty session DeviceId leaves whatever the UMStudentData constructor set.
                if (student.DeviceId != string.Empty)
                    s.DeviceId = student.DeviceId;

                s.IsSelected = false;
                foreach (int id in selected)
                    s.IsSelected = id == student.InternalId;

                _students.Add(s);
            }

            // Validation and rendering happen in RefreshStudents, so every rebuild also recomputes
            // WrongId and the matching button state.
            RefreshStudents();
        }
        
        #region SortStudents
        /// <summary>
        /// Sorting by the selection column has no effect and does not re-render.
        /// </summary>
        public void SortStudentsBySelected()
        {
        }
        /// <summary>
        /// Each column sort clears the other columns' flags. The first call sorts ascending by
        /// ordinal comparison, and repeating it on the same column reverses the list: ids
        /// "b","a","c" become "a","b","c", then "c","b","a", then "a","b","c" again. Ordinal
        /// comparison puts null before any string and upper case before lower case.
        /// </summary>
        public void SortStudentsByStudentId()
        {
            _isRosterFirstNameSorted = false;
            _isRosterLastNameSorted = false;
            _isRosterDeviceIdSorted = false;

            if (_isRosterStudentIdSorted)
                _students.Reverse();
            else
            {
                _isRosterStudentIdSorted = true;
                _students.Sort((student1, student2) => string.CompareOrdinal(student1.StudentId, student2.StudentId));
            }

            updateUIStudentList();
        }
        public void SortStudentsByFirstName()
        {
            _isRosterStudentIdSorted = false;
            _isRosterLastNameSorted = false;
            _isRosterDeviceIdSorted = false;

            if (_isRosterFirstNameSorted)
                _students.Reverse();
            else
            {
                _isRosterFirstNameSorted = true;
                _students.Sort((student1, student2) => string.CompareOrdinal(student1.FirstName, student2.FirstName));
            }

            updateUIStudentList();
        }
        public void SortStudentsByLastName()
        {
            _isRosterStudentIdSorted = false;
            _isRosterFirstNameSorted = false;
            _isRosterDeviceIdSorted = false;

            if (_isRosterLastNameSorted)
                _students.Reverse();
            else
            {
                _isRosterLastNameSorted = true;
                _students.Sort((student1, student2) => string.CompareOrdinal(student1.LastName, student2.LastName));
            }

            updateUIStudentList();
        }
        public void SortStudentsByDeviceId()
        {
            _isRosterStudentIdSorted = false;
            _isRosterFirstNameSorted = false;
            _isRosterLastNameSorted = false;

            if (_isRosterDeviceIdSorted)
                _students.Reverse();
            else
            {
                _isRosterDeviceIdSorted = true;
                _students.Sort((student1, student2) => string.CompareOrdinal(student1.DeviceId, student2.DeviceId));
            }

            updateUIStudentList();
        }
        #endregion

        //Participants

        public void RemoveSelectedParticipants(string id)
        {
            _idParticipantSelected = id;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
            PopUpViewModel.ContentMessage = rm.GetString("um_delete_participant");
            PopUpViewModel.HeaderText = rm.GetString("um_delete_participant_title");
            PopUpViewModel.ClickAcceptButtonCallback = () => RemoveSelectedParticipantById();
            PopUpViewModel.ClickCancelButtonCallback = () => BackTo();
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Raised-hand state for the participant is dropped before the participant is removed. Like
        /// the student version, a non-numeric stored id makes Int32.Parse throw.
        /// </summary>
        private void RemoveSelectedParticipantById()
        {
            if (!string.IsNullOrEmpty(_idParticipantSelected))
            {
                List<int> ids = new List<int>() { (Int32.Parse(_idParticipantSelected)) };
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().RemoveRiseHandIfStudentIsOutOfSession(ids);
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().RemoveParticipants(ids);

                _idParticipantSelected = string.Empty;
                PopUpViewModel.Show = false;
                ShowAlert = false;
            }
        }

        /// <summary>
        /// Finds the session participant with the same InternalId by linear search and hands it to
        /// the controller; nothing happens when no participant matches. The placeholder object
        /// created up front is never passed on.
        /// </summary>
        public void EditParticipant(UMParticipantData participant)
        {
            bool found = false;
            FlowParticipant student = new FlowParticipant();
            List<ITeachingSessionStudent> list = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants;
            foreach (FlowParticipant par in list)
            {
                if (par.InternalId != participant.InternalId)
                    continue;
                student = par;
                found = true;
                break;
            }
            if (found)
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().EditParticipant(student);
        }
        #region SortParticipants
        /// <summary>
        /// Same toggle scheme as the student sorts, with its own five flags, so sorting
        /// participants does not disturb the roster sort state.
        /// </summary>
        public void SortParticipantsByStudentId()
        {
            _isParticipantsFirstNameSorted = false;
            _isParticipantsLastNameSorted = false;
            _isParticipantsDeviceIdSorted = false;
            _isParticipantsStatusSorted = false;

            if (_isParticipantsIdSorted)
                _participants.Reverse();
            else
            {
                _isParticipantsIdSorted = true;
                _participants.Sort((p1, p2) => string.CompareOrdinal(p1.StudentId, p2.StudentId));
            }

            updateUIParticpantList();
        }
        public void SortParticipantsByFirstName()
        {
            _isParticipantsIdSorted = false;
            _isParticipantsLastNameSorted = false;
            _isParticipantsDeviceIdSorted = false;
            _isParticipantsStatusSorted = false;

            if (_isParticipantsFirstNameSorted)
                _participants.Reverse();
            else
            {
                _isParticipantsFirstNameSorted = true;
                _participants.Sort((p1, p2) => string.CompareOrdinal(p1.FirstName, p2.FirstName));
            }

            updateUIParticpantList();
        }
        public void SortParticipantsByLastName()
        {
            _isParticipantsIdSorted = false;
            _isParticipantsFirstNameSorted = false;
            _isParticipantsDeviceIdSorted = false;
            _isParticipantsStatusSorted = false;

            if (_isParticipantsLastNameSorted)
                _participants.Reverse();
            else
            {
                _isParticipantsLastNameSorted = true;
                _participants.Sort((p1, p2) => string.CompareOrdinal(p1.LastName, p2.LastName));
            }

            updateUIParticpantList();
        }
        public void SortParticipantsByDeviceId()
        {
            _isParticipantsIdSorted = false;
            _isParticipantsFirstNameSorted = false;
            _isParticipantsLastNameSorted = false;
            _isParticipantsStatusSorted = false;

            if (_isParticipantsDeviceIdSorted)
                _participants.Reverse();
            else
            {
                _isParticipantsDeviceIdSorted = true;
                _participants.Sort((p1, p2) => string.CompareOrdinal(p1.DeviceId, p2.DeviceId));
            }

            updateUIParticpantList();
        }
        /// <summary>
        /// Status is compared ordinally as a string, so the order is by its text, not by any
        /// meaning of the status.
        /// </summary>
        public void SortParticipantsByStatus()
        {
            _isParticipantsIdSorted = false;
            _isParticipantsFirstNameSorted = false;
            _isParticipantsLastNameSorted = false;
            _isParticipantsDeviceIdSorted = false;

            if (_isParticipantsStatusSorted)
                _participants.Reverse();
            else
            {
                _isParticipantsStatusSorted = true;
                _participants.Sort((p1, p2) => string.CompareOrdinal(p1.Status, p2.Status));
            }

            updateUIParticpantList();
        }
        #endregion

        //Main buttons
        public void ConnectToLMS()
        {
            List<ITeachingSessionStudent> list = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants;
            bool hasMatchedStudents = list.Cast<FlowParticipant>().Any(p => p.IsMatched != null);
            if (hasMatchedStudents)
            {
                PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
                PopUpViewModel.ContentMessage = rm.GetString("um_remove_all_data_warning");
                PopUpViewModel.HeaderText = rm.GetString("um_remove_all_data_warning_title");
                PopUpViewModel.ClickAcceptButtonCallback = () => LoadStudentsByLMS();
                PopUpViewModel.ClickCancelButtonCallback = () => BackTo();
                PopUpViewModel.Show = true;
                ShowAlert = true;
            }
            else
                LoadStudentsByLMS();
        }

        /// <summary>
        /// When already connected, the group chooser opens directly; otherwise the connect window
        /// opens with OpenGroups set.
        /// </summary>
        public void LoadStudentsByLMS()
        {
            if (FlowBaseConfig.Conect)
                messageRouter.HandleMessage(new EventWindowsLMSConnectionGroupMessage() { Event = EventWindows.Open });
            else
                messageRouter.HandleMessage(new EventWindowsLmsConnectMessage() { OpenGroups = true, Event = EventWindows.Open });
        }

        /// <summary>
        /// Same confirmation gate as ConnectToLMS, for file import.
        /// </summary>
        public void LoadFromCSV()
        {
            List<ITeachingSessionStudent> list = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants;
            bool hasMatchedStudents = list.Cast<FlowParticipant>().Any(p => p.IsMatched != null);
            if (hasMatchedStudents)
            {
                PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
                PopUpViewModel.ContentMessage = rm.GetString("um_remove_all_data_warning");
                PopUpViewModel.HeaderText = rm.GetString("um_remove_all_data_warning_title");
                PopUpViewModel.ClickAcceptButtonCallback = () => RemoveStudentsRosterForLoadNewCSV();
                PopUpViewModel.ClickCancelButtonCallback = () => BackTo();
                PopUpViewModel.Show = true;
                ShowAlert = true;
            }
            else
                RemoveStudentsRosterForLoadNewCSV();
        }

        /// <summary>
        /// Shows the loading popup and passes this object as the IFileExporter to the controller's
        /// file load.
        /// </summary>
        public void RemoveStudentsRosterForLoadNewCSV()
        {
            ShowProgress(string.Empty);

            ApplicationContainer.Instance.ResolveConcrete<SessionController>().LoadFromFile(this);
        }

        private void BackTo()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }
        /// <summary>
        /// Accepting the import error clears all four error flags and then clears the roster
        /// through the same path as a confirmed ClearRosters.
        /// </summary>
        public void ClickAcceptImportError()
        {
            ErrorImportGeneral = false;
            ErrorImport = false;
            ErrorImportCSV = false;
            ErrorImportExcel = false;
            ClearStudentRoster();
        }

        /// <summary>
        /// An empty view list gives an error popup instead of an export. Otherwise the loading
        /// popup stays up until EndProgress hides it.
        /// </summary>
        public void ExportToStudentsCSVFile()
        {
            if (_students.Count > 0)
            {
                ShowProgress(string.Empty);
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().ExportStudentsToFile(this);
            }
            else
            {
                ShowMessageError(rm.GetString("no_students_to_export_message"));
            }
        }

        public void ExportToParticipantsCSVFile()
        {
            if (_participants.Count > 0)
            {
                ShowProgress(string.Empty);
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().ExportParticipantsToFile(this);
            }
            else
            {
                ShowMessageError(rm.GetString("no_participants_to_export_message"));
            }
        }

        /// <summary>
        /// The loading popup gets the same text in header and body, and only its type and texts are
        /// set, so the accept and cancel callbacks from an earlier prompt stay attached.
        /// </summary>
        public void ShowProgress(string text)
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
            PopUpViewModel.ContentMessage = text;
            PopUpViewModel.HeaderText = text;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }


        /// <summary>
        /// Always hides the popup first. When message is true, the error code is mapped to a
        /// localized result text; codes not listed get the generic export-failed text.
        /// </summary>
        public void EndProgress(bool message, FlowErrorCodes errorCode)
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;

            if (!message)
                return;
            switch (errorCode)
            {
                case FlowErrorCodes.None:
                    ShowMessage(rm.GetString("um_exporting_ok"));
                    break;
                case FlowErrorCodes.Exception:
                    ShowMessage(rm.GetString("main_error_unknown"));
                    break;
                case FlowErrorCodes.UnauthorizedAccessException:
                    ShowMessage(rm.GetString("main_error_blocked_file"));
                    break;
                case FlowErrorCodes.FileError:
                    ShowMessage(rm.GetString("main_error_corrupted_file"));
                    break;
                default:
                    ShowMessage(rm.GetString("um_exporting_ko"));
                    break;
            }
            
        }

        public void ClearRosters()
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
            PopUpViewModel.ContentMessage = rm.GetString("um_load_roster_clear_warning");
            PopUpViewModel.HeaderText = rm.GetString("um_load_roster_clear_warning_Title");
            PopUpViewModel.ClickAcceptButtonCallback = () => ClearStudentRoster();
            PopUpViewModel.ClickCancelButtonCallback = () => BackTo();
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Forces anonymous users on in the global config before restarting the session, and
        /// resumes in CallBackToRestartSessionWhenDeleteAllStudents.
        /// </summary>
        private void ClearStudentRoster()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;

            ShowProgress(string.Empty);
            FlowBaseConfig.AllowAnonUsers = true;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().SessionRestartMessage(CallBackToRestartSessionWhenDeleteAllStudents);
        }
        /// <summary>
        /// Does nothing when the roster view is empty. The controller gets the unmatch and match
        /// completion handlers so rows can be updated as registration proceeds.
        /// </summary>
        public void StartAssistedRegistry()
        {
            if (_students.Any())
            {
                ApplicationContainer.Instance.ResolveConcrete<SessionController>()
                    .StartAssistedRegistration(UnMatchParticipantFinished, MatchParticipantFinished);
            }
            

        }
        
        public void HandleLoadsessionAndRefreshParticipantsListMessage(LoadsessionAndRefreshParticipantsListMessage msg)
        {
            UpdateParticipants();
            UpdateStudents();
        }
        public void HandleParticipantLeavesThreadMessage(ParticipantLeavesThreadMessage msg)
        {
            UpdateParticipants();
        }
        /// <summary>
        /// Rebuilds the participant view from the session, keeping selection by InternalId.
        /// Participants with IsVisible false are left out of the view but stay in the session.
        /// </summary>
        public void UpdateParticipants()
        {
            // The current selection is read before _participants is replaced, so it refers to the
            // old rows.
            List<int> selected = _participants.Where(p => p.IsSelected).Select(p => p.InternalId).ToList();
            _participants = new List<UMParticipantData>();
            List < ITeachingSessionStudent> participants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants;
            
            // The session list is locked while it is iterated and while the rendered JSON is
            // produced.
            lock (participants)
            {
                foreach (FlowParticipant participant in participants)
                {
                    var p = new UMParticipantData(participant);
                    foreach (int id in selected)
                        if (id == participant.InternalId)
                            p.IsSelected = true;
                    if (participant.IsVisible)
                        _participants.Add(p);
                }
                updateUIParticpantList();
            }
        }
        public void AddParticipant(FlowParticipant participant)
        {
        }
        public void RemoveParticipant(FlowParticipant participant)
        {
        }
        #region viewMethods

        /// <summary>
        /// After a session restart, clears the controller's students and rebuilds the roster view.
        /// Participants are rebuilt only when the session still has any. If anonymous participants
        /// were off, setting the property to true runs its setter, which shows loading and adds
        /// them, and its callback closes the popup; otherwise the popup is closed here.
        /// </summary>
        private void CallBackToRestartSessionWhenDeleteAllStudents()
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().ClearStudents();
            UpdateStudents();
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants.Count > 0)
                UpdateParticipants();
            if (!AllowAnonymousParticipants)
            {
                _allowAnonymousParticipants = false;
                AllowAnonymousParticipants = true;
            }
            else
                BackTo();
        }

        public void ClearParticipants()
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
            PopUpViewModel.ContentMessage = rm.GetString("um_load_registered_students_clear_warning");
            PopUpViewModel.HeaderText = rm.GetString("um_load_registered_students_clear_warning_title");
            PopUpViewModel.ClickAcceptButtonCallback = () => ClearParticipantsAcpet();
            PopUpViewModel.ClickCancelButtonCallback = () => BackTo();
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Raised-hand notifications are removed before the participants are deleted. The local
        /// list is emptied and rendered at once instead of waiting for a session update.
        /// </summary>
        public void ClearParticipantsAcpet()
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().RemoveAllRiseHandNotifications();
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().DeleteAllParticipants();
            PopUpViewModel.Show = false;
            ShowAlert = false;
            _participants = new List<UMParticipantData>();
            updateUIParticpantList();
        }


        /// <summary>
        /// Matches exactly one selected student to one selected participant. A selected first
        /// student with a wrong id aborts silently, before any of the error popups. Then come, in
        /// order: no student, no participant, more than one of either, and participant already
        /// matched. Only then is the controller asked to match.
        /// </summary>
        public void MatchParticipant()
        {
            lock (_students)
                _selectedStudents = _students.Where(s => s.IsSelected).Select(s => s.InternalId).ToList();
            lock (_participants)
                _selectedParticipants = _participants.Where(p => p.IsSelected).Select(p => p.InternalId).ToList();

            // The Any guard keeps index 0 from being read on an empty selection.
            if (_selectedStudents.Any())
            {
                lock (_students)
                    if (_students.Where(s => s.InternalId == _selectedStudents[0]).Any(s => s.WrongId))
                        return;
            }

            if (_selectedStudents.Count == 0)
            {
                ShowMessageError(rm.GetString("um_no_student_selected"));
                return;
            }

            if (_selectedParticipants.Count == 0)
            {
                ShowMessageError(rm.GetString("um_no_participant_selected"));
                return;
            }

            if ((_selectedParticipants.Count != 1) || (_selectedStudents.Count != 1))
            {
                ShowMessageError(rm.GetString("um_multi_match_is_not_allowed"));
                return;
            }

            if (_participants.Where(p => p.InternalId == _selectedParticipants[0]).Any(p => p.IsMatched != null))
            {
                ShowMessageError(rm.GetString("um_already_matched_student"));
                return;
            }
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().MatchParticipant(_selectedParticipants[0], _selectedStudents[0], MatchParticipantFinished);
        }

        /// <summary>
        /// The student's IsMatched holds the matched participant's InternalId. Only the first row
        /// with each id is updated, and only those two rows are re-rendered.
        /// </summary>
        public void MatchParticipantFinished(FlowStudent student, FlowParticipant participant)
        {
            lock (_students)
                foreach (var svm in _students.Where(svm => svm.InternalId == student.InternalId))
                {
                    svm.IsMatched = participant.InternalId;
                    UpdateUIStudentData(svm);
                    break;
                }

            lock (_participants)
                foreach (var pvm in _participants.Where(pvm => pvm.InternalId == participant.InternalId))
                {
                    pvm.updateData(participant);
                    UpdateUIParticipantData(pvm);
                    break;
                }
        }
        /// <summary>
        /// ShowMessage and ShowMessageError both use the plain message type with the same text in
        /// header and body. They differ only in the accept callback, and both callbacks just close
        /// the popup.
        /// </summary>
        void ShowMessage(string text)
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            PopUpViewModel.ContentMessage = text;
            PopUpViewModel.HeaderText = text;
            PopUpViewModel.ClickAcceptButtonCallback = () => HideMessage();
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }
        private void HideMessage()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        private void ShowMessageError(string text)
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            PopUpViewModel.ContentMessage = text;
            PopUpViewModel.HeaderText = text;
            PopUpViewModel.ClickAcceptButtonCallback = () => AcceptMatchingFailed();
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }
        private void AcceptMatchingFailed()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }


        /// <summary>
        /// Refuses with an error popup when the participant row exists but is not matched. An id
        /// with no row skips that check and goes on. The row is selected before the controller
        /// call, and int.Parse throws for a non-numeric id.
        /// </summary>
        public void UnmatchParticipant(string id)
        {
            foreach (UMParticipantData par in _participants)
            {
                if (par.InternalId == int.Parse(id))
                {
                    if (!par.IsMatched.HasValue)
                    {
                        ShowMessageError(rm.GetString("text_to_inform_no_matched"));
                        return;
                    }
                }
            }

            SelectParticipant(id);
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().UnmatchParticipant(int.Parse(id), UnMatchParticipantFinished, null);
        }

        /// <summary>
        /// Clears the first student whose IsMatched points at this participant, then resets the
        /// participant row to its default data. Each row is re-rendered individually.
        /// </summary>
        public void UnMatchParticipantFinished(FlowParticipant participant)
        {

            foreach (var svm in _students.Where(svm => svm.IsMatched == participant.InternalId && svm.IsMatched != null))
            {
                svm.IsMatched = null;
                UpdateUIStudentData(svm);
                break;
            }
            UMParticipantData pvm = getParticipantDataByInternalId(participant.InternalId.ToString());
            if (pvm != null)
            {
                pvm.updateDefaultData(participant);
                UpdateUIParticipantData(pvm);
            }
        }

        /// <summary>
        /// Clears only the rows remembered by SelectStudent and SelectParticipant; rows selected by
        /// other paths keep their IsSelected flag.
        /// </summary>
        public void UnSelectAll()
        {
            if (lastSelectedStudentId != null)
            {
                UMStudentData student = getStudentDataByInternalId(lastSelectedStudentId);
                if (student != null)
                {
                    student.IsSelected = false;
                    UpdateUIStudentData(student);
                }
                lastSelectedStudentId = null;
            }
            if (lastSelectedParticipantId != null)
            {
                UMParticipantData participant = getParticipantDataByInternalId(lastSelectedParticipantId);
                if (participant != null)
                {
                    participant.IsSelected = false;
                    UpdateUIParticipantData(participant);
                }
                lastSelectedParticipantId = null;
            }
        }

        /// <summary>
        /// Returns early when no LMS client exists. Otherwise it disconnects, drops the client and
        /// the current course, resets the connected and LMS-loaded flags and labels, and broadcasts
        /// DisconnectLmsMessage for any other listener.
        /// </summary>
        public void DisconectToLMS()
        {
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient == null)
                return;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.disconnect();
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient = null;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse = null;
            FlowBaseConfig.Conect = false;
            IsConnected = false;
            _isLmsLoaded = false;
            ConnectToLMSButtonLabel = rm.GetString("um_get_roster");
            StudentsTitle = rm.GetString("um_class_roster");
            messageRouter.HandleMessage(new DisconnectLmsMessage());
        }

        public void HandleDisconnectLmsMessage(DisconnectLmsMessage msg)
        {
            IsConnected = false;
            ConnectToLMSButtonLabel = rm.GetString("um_get_roster");
            StudentsTitle = rm.GetString("um_class_roster");
        }

        /// <summary>
        /// Only the Close event matters: the connection state is re-read from config, and the
        /// disconnect label shows the saved server URL while connected, or empty otherwise.
        /// </summary>
        public void HandleEventWindowsLmsConnectMessage(EventWindowsLmsConnectMessage msg)
        {
            if (msg.Event != EventWindows.Close)
                return;
            IsConnected = FlowBaseConfig.Conect;
            if (Properties.Settings.Default.serverURL == null)
                DisconnectToLMSButtonLabel = string.Empty;
            else
                DisconnectToLMSButtonLabel = IsConnected ? Properties.Settings.Default.serverURL : string.Empty;

        }

        /// <summary>
        /// On close of the group chooser, the roster title becomes the chosen course name when
        /// connected and the name is non-empty; every other case uses the default roster title.
        /// </summary>
        public void HandleEventWindowsLMSConnectionGroupMessage(EventWindowsLMSConnectionGroupMessage msg)
        {
            if (msg.Event != EventWindows.Close)
                return;
            if (IsConnected)
            {
                if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse != null)
                    StudentsTitle = !string.IsNullOrEmpty(ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse.Name) ? ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse.Name : rm.GetString("um_class_roster");
                else
                    StudentsTitle = rm.GetString("um_class_roster");
            }
            else
            {
                StudentsTitle = rm.GetString("um_class_roster");
            }
        }
        /// <summary>
        /// Shows an error popup whose accept simply closes it. Only EmptyRoster sets a text; any
        /// other code keeps whatever ContentMessage the popup already had.
        /// </summary>
        public void ShowUsersManagementPopupMessageHandler(ShowUsersManagementPopupMessage msg)
        {
            PopUpViewModel.Show = true;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
            ShowAlert = true;
            PopUpViewModel.ClickAcceptButtonCallback = () => HidePopupAlert();
            switch (msg.ErrorCode)
            {
                case FlowErrorCodes.EmptyRoster:
                    PopUpViewModel.ContentMessage = rm.GetString("um_empty_rooster_warning");
                    break;
            }
        }

        private void HidePopupAlert()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }
        /// <summary>
        /// Keeps at most one student row selected through this path: picking the same id again does
        /// nothing, and the previous row is deselected and re-rendered first. The id is remembered
        /// even when no row matches it.
        /// </summary>
        public void SelectStudent(string internalId)
        {
            if (lastSelectedStudentId == internalId)
                return;

            if (lastSelectedStudentId != null)
            {
                var student = getStudentDataByInternalId(lastSelectedStudentId);
                if (student != null)
                {
                    student.IsSelected = false;
                    UpdateUIStudentData(student);
                    
                }
                lastSelectedStudentId = null;
            }

            var svm = getStudentDataByInternalId(internalId);
            if (svm != null)
            {
                svm.IsSelected = true;
                UpdateUIStudentData(svm);
            }
            lastSelectedStudentId = internalId;
        }

        public void SelectParticipant(string internalId)
        {
            if (lastSelectedParticipantId == internalId)
                return;

            if (lastSelectedParticipantId != null)
            {
                UMParticipantData svm = getParticipantDataByInternalId(lastSelectedParticipantId);
                if (svm != null)
                {
                    svm.IsSelected = false;
                    UpdateUIParticipantData(svm);
                }
                lastSelectedParticipantId = null;
            }

            var pvm = getParticipantDataByInternalId(internalId);
            if (pvm != null)
            {
                pvm.IsSelected = true;
                UpdateUIParticipantData(pvm);
            }
            lastSelectedParticipantId = internalId;
        }

        /// <summary>
        /// Sends one row as JSON to the view, with each single quote escaped by a backslash before
        /// it is passed to the script function.
        /// </summary>
        private void UpdateUIStudentData(UMStudentData student)
        {
            var data = JsonConvert.SerializeObject(student, Formatting.None);
            ExecuteScriptFunction("umv_updateStudentData", data.Replace("'", @"\'"));
        }

        private void UpdateUIParticipantData(UMParticipantData participant)
        {
            var data = JsonConvert.SerializeObject(participant, Formatting.None);
            ExecuteScriptFunction("umv_updateParticipantData", data.Replace("'", @"\'"));
        }

        /// <summary>
        /// The lookup compares the decimal string form of InternalId, so "7" finds row 7 but "07"
        /// finds nothing and null is returned.
        /// </summary>
        private UMParticipantData getParticipantDataByInternalId(string internalId)
        {
            lock (_participants)
                foreach (UMParticipantData pvm in _participants)
                    if (pvm.InternalId.ToString() == internalId)
                        return pvm;
            return null;
        }

        private UMStudentData getStudentDataByInternalId(string internalId)
        {
            lock (_students)
                foreach (UMStudentData svm in _students)
                    if (svm.InternalId.ToString() == internalId)
                        return svm;
            return null;
        }

        /// <summary>
        /// Re-renders the whole list from the current _participants order, which is why the sort
        /// methods call this after reordering.
        /// </summary>
        public void updateUIParticpantList()
        {
            var data = JsonConvert.SerializeObject(_participants, Formatting.None);
            ExecuteScriptFunction("umv_updateParticipants", data.Replace("'", @"\'"));
        }

        public void updateUIStudentList()
        {
            var data = JsonConvert.SerializeObject(_students, Formatting.None);
            
            ExecuteScriptFunction("umv_updateStudents", data.Replace("'", @"\'"));
        }

        /// <summary>
        /// Handles a cell edit from the view, with args as id#column#value. The split is limited to
        /// three parts, so the value may itself contain '#': "4#lastName#a#b" gives id "4", column
        /// "lastName", value "a#b". Fewer than three parts, an unknown row, or a failing controller
        /// lookup makes it return without change.
        /// </summary>
        public void UMUICallback_updateStudent(string args)
        {
            var parameters = args.Split(("#").ToCharArray(), 3);
            if (parameters.Length != 3)
                return;

            var id = parameters[0];
            var column = parameters[1];
            var value = parameters[2];

            UMStudentData student = getStudentDataByInternalId(id);
            FlowStudent sdk;
            try
            {
                sdk = ApplicationContainer.Instance.ResolveConcrete<SessionController>().getStudentByInternalId(Int32.Parse(id));
            }
            catch
            {
                return;
            }

            if (student == null || sdk == null)
                return;

            // Each edit is trimmed and written to both the view row and the session student. An
            // unknown column name changes nothing.
            switch (column)
            {
                case "studentId":
                    student.StudentId = value.Trim();
                    sdk.StudentId = value.Trim();

                    //checking id
                    var valid = student.WrongId;
                    student.WrongId = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().ValidateStudentId(value.Trim());
                    if (valid != student.WrongId)
                    {
                        ExecuteScriptFunction("umv_updateWrongIdField", new string[2] { student.InternalId.ToString(), student.WrongId ? "true" : "false"});
                    }
                    // With self registration on, an id whose length differs from the configured
                    // length triggers renumbering and a full rebuild; with a configured length of
                    // 4, typing "123" does this.
                    if ((sdk.StudentId.Length != FlowBaseConfig.StudentIdLength && FlowBaseConfig.EnableSelfRegister))
                    {
                        ApplicationContainer.Instance.ResolveConcrete<SessionController>().FixStudentsIds();
                        UpdateStudents();
                    }
                    break;
                case "firstName":
                    student.FirstName = value.Trim();
                    sdk.FirstName = value.Trim();
                    break;
                case "lastName":
                    student.LastName = value.Trim();
                    sdk.LastName = value.Trim();
                    break;
                case "deviceId":
                    student.DeviceId = value.Trim();
                    sdk.DeviceId = value.Trim();
                    break;
            };
        }

        #region Override functions

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }
        /// <summary>
        /// Reloads every label from the resource manager. The import example is a fixed
        /// semicolon-separated sample line that is not localized.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            UsersManagementTitle = rm.GetString("um_l_title");
            AllowAnonymousparticipantsLabel = rm.GetString("um_enable_anon_part");
            AllowSelfRegistryLabel = rm.GetString("um_enable_self_register");
            LoadRosterButtonLabel = rm.GetString("um_load_roster");
            ConnectToLMSButtonLabel = rm.GetString("um_get_roster");
            LoadFromCSVButtonLabel = rm.GetString("um_get_file_roster_csv");
            ExportToStudentsCSVFileButtonLabel = rm.GetString("um_save_roster");
            ExportToParticipantsCSVFileButtonLabel = rm.GetString("um_save_participants");
            ClearRostersButtonLabel = rm.GetString("um_clear_reg_students");
            StartAssistedRegistryButtonLabel = rm.GetString("um_assisted_registry");
            ClearParticipantsButtonLabel = rm.GetString("um_clear_reg_participants");
            AddStudentText = rm.GetString("um_add_student");
            StudentsTitle = rm.GetString("um_class_roster");
            ParticipantsTitle = rm.GetString("um_registered_participants");
            StatusHeader = rm.GetString("um_status_header");
            StudentIdHeader = rm.GetString("um_student_id");
            FirstNameHeader = rm.GetString("um_first_name");
            LastNameHeader = rm.GetString("um_last_name");
            DeviceIdHeader = rm.GetString("um_device_id");
            SessionVpadText = rm.GetString("um_vpad_session");
            ImportTitleError = rm.GetString("um_error_title_import_cvs");
            ImportErrorMessage = rm.GetString("um_error_message_import_cvs");
            ImportErrorMessageBody = rm.GetString("um_error_body_import_cvs");
            ImportErrorMessageExample = rm.GetString("um_error_body_example_cvs");
            ImportExample = "5481;Anna;Smith;3055B322";
            ExcelStudentId = rm.GetString("um_student_id");
            ExcelFirstName = rm.GetString("um_first_name");
            ExcelLastName = rm.GetString("um_last_name");
            ExcelDeviceId = rm.GetString("um_device_id");
            ExportStudentsButton = rm.GetString("um_export_students");
            ExportParticipantsButton = rm.GetString("um_export_participants");
            // Channel is replaced only when no DM channel list has been built yet, so a real
            // channel list survives a language change.
            if (string.IsNullOrEmpty(_actualChannel))
                Channel = rm.GetString("mainvm_dm_no_channel");

        }

        #endregion
        #endregion




        #endregion
    }
}
