/*
 * Runs the session results screen, which has three sections: session, questions and participants.
 * Each section has a child view model, created in the constructor. ChangeSection tears down the
 * section being left and refreshes and enables the one being entered. Router messages are
 * subscribed in EnableHandlers when the window opens and removed in DisableHandlers when it
 * closes. One shared PopUpViewModel, together with the ShowAlert mask, carries every dialog: the
 * export, save, clear and send flows set its texts and its accept and cancel callbacks, then show
 * it, and those callbacks hide it again. Page script functions handle images, constructed-response
 * drawings and the correction box, using shared state such as _currentSection, _currentQuestion,
 * the stored file path and the constructed-response ids.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Xml;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using FlowDomain;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;

#endregion

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Implements IExport, and the export methods below pass this instance to SessionController as
    /// the exporting host.
    /// </summary>
    public class SessionResultsMainViewModel : FlowViewModel, IExport
    {
        #region Main functions

        /// <summary>
        /// Question used by the constructed viewer, the teacher comment box and SaveEvaluation.
        /// SelectQuestion sets it. If it is still null when a teacher comment opens, it falls back
        /// to the questions view model's selected question.
        /// </summary>
        private FlowQuestion _currentQuestion;

        /// <summary>
        /// The child view models are created before SelectFirstQuestion runs on the questions view
        /// model. The session-management handler is added here, outside EnableHandlers, so it stays
        /// registered across Open and Close. That is how an Open event can still reach
        /// InitViewModel while all the other handlers are removed.
        /// </summary>
        public SessionResultsMainViewModel()
        {
            //Sections
            SessionResultsSessionViewModel = new SessionResultsSessionViewModel();
            // Both the questions and the participants view models are built in
            // ResultsMode.Session, the same mode later passed to UpdateQuestions and
            // ShowResultsByQuestion.
            SessionResultsQuestionsViewModel = new SessionResultsQuestionsViewModel(ResultsMode.Session);
            SessionResultsParticipantsViewModel = new SessionResultsParticipantsViewModel(ResultsMode.Session);
            GradingOptionsViewModel = new GradingOptionsViewModel();

            //Receive Messages
            //Reset option Session Management
            messageRouter.AddHandler<EventWindowsSessionManagement>(this.HandleEventWindowsSessionManagement);

            //Current Section
            _currentSection = Section.Session;

            //Load the first question
            SessionResultsQuestionsViewModel.SelectFirstQuestion();

            //Init popup
            PopUpViewModel = new PopUpViewModel();
            PopUpConstructedViewModel = new PopUpConstructedViewModel();
            TeacherCommentViewModel = new TeacherCommentViewModel();

            ShowCorrectTeacherOption = true;

            // Fills every label property from resources before the view binds.
            // HandleChangeLanguageMessage calls it again when the language changes.
            this.ChangeStringsLocalization();
        }

        /// <summary>
        /// Uses default enum numbering, so CurrentSection exposes Session as 0, Questions as 1 and
        /// Participants as 2.
        /// </summary>
        public enum Section
        {
            Session,
            Questions,
            Participants
        }

        /// <summary>
        /// Each label is read from the resource manager rm by its key. Assigning through the
        /// properties goes via SetProperty, so bound views pick up the new text after a language
        /// change.
        /// </summary>
        public override sealed void ChangeStringsLocalization(bool silentChange = false)
        {
            //Session details
            this.SessionManagementTitle = rm.GetString("sr_main_main_title");

            this.ResultsTypeLabel = rm.GetString("sr_main_results_type");
            this.TypeSessionLabel = rm.GetString("sr_main_results_session");
            this.TypeQuestionsLabel = rm.GetString("sr_main_results_questions");
            this.TypeStudentLabel = rm.GetString("sr_main_results_participants");

            this.uploadResultsToLmsText = rm.GetString("sr_main_b_save_results_lms");
            this.ExportResultsToHTMLLabel = rm.GetString("sr_main_b_export_html");
            this.ExportResultsToExcelLabel = rm.GetString("sr_main_b_export_excel");
            this.ExportResultsToOpenOfficeLabel = rm.GetString("sr_main_b_export_open_office");
            this.ExportTestFlowLabel = rm.GetString("sr_main_b_export_test");
            this.SendToVpadLabel = rm.GetString("sr_main_b_send_to_vpad");

            this.DeleteResultsLabel = rm.GetString("sr_main_b_clear_session");
            this.CloseLabel = rm.GetString("sr_main_b_close");

            //By question
            this.ParticipantsTitle = rm.GetString("sr_main_t_student");
            this.LTitle = rm.GetString("sr_main_t_quesiton_title");
            this.NumberOfQuestion = rm.GetString("sr_main_t_number");

            //Save results
            this.SaveResultsText = rm.GetString("sr_main_b_save_results");
            this.ExportResultsText = rm.GetString("sr_main_b_export_results");
            this.SaveSessionLabel = rm.GetString("optvm_save_sesion");

            this.ChangeGradingOptionsLabel = rm.GetString("sr_main_l_gradin_option");
        }

        #endregion

        #region ViewModelProperty
        private SessionResultsQuestionsViewModel _sessionResultsQuestionsViewModel;
        private SessionResultsParticipantsViewModel _sessionResultsParticipantsViewModel;
        private SessionResultsSessionViewModel _sessionResultsSessionViewModel;
        private GradingOptionsViewModel _gradingOptionsViewModel;

        /// <summary>
        /// The section currently shown. It starts as Session in the constructor. ChangeSection,
        /// UpdateSessionResults, SaveEvaluation and both drag operations read it to decide which
        /// child view model to use.
        /// </summary>
        private Section _currentSection;
        private string _sessionManagementTitle;
        private string _resultsTypeLabel;
        private string _typeSessionLabel;
        private bool _Maximize;
        private bool _PinEnable;
        private string _typeQuestionsLabel;
        private string _changeGradingOptionsLabel;
        /// <summary>
        /// These two defaults match the state that ResultTypeSelected sets for value 0: participant
        /// results selected and question results not.
        /// </summary>
        private bool _resultsStudentsSelected = true;
        private bool _resultsQuestionSelected = false;
        private string _typeStudentLabel;
        private string _participantsTitle;
        private string _baseUrl;
        private bool _iFrameVisible;
        private bool _imgVisible;
        private string _textContent;
        private bool _textContentVisible;
        private string _numberOfQuestion;
        private string _ltItle;
        private string _uploadResultsToLmsText;
        private string _saveResultsText;
        private string _exportResultsText;
        private string _saveSessionLabel;
        private string _exportResultsToHtmlLabel;
        private string _exportResultsToExcelLabel;
        private string _exportResultsToOpenOfficeLabel;
        private string _exportTestFlowLabel;
        private string _deleteResultsLabel;
        private string _closeLabel;
        private bool _IsConnected;
        private string _DisconnectToLMSButtonLabel;
        private string _SendToVpadLabel;
        private bool _IsMainBlock;
        /// <summary>
        /// Starts at 0 through the field default, so the side effects in the ResultTypeSelected
        /// setter have not run for this initial value.
        /// </summary>
        private int _resultTypeSelected;
        /// <summary>
        /// Path received from SendQuestionOpenFileSavedMessage. OpenFile starts it and then resets
        /// it to empty.
        /// </summary>
        private string file;
        #endregion

        #region StudentsAndQuestions

        /// <summary>
        /// The four child view model properties raise change notifications through SetProperty, so
        /// a replaced child is picked up by bindings.
        /// </summary>
        public SessionResultsQuestionsViewModel SessionResultsQuestionsViewModel
        {
            get { return _sessionResultsQuestionsViewModel; }
            set
            {
                SetProperty(ref _sessionResultsQuestionsViewModel, value);
            }
        }

        public SessionResultsParticipantsViewModel SessionResultsParticipantsViewModel
        {
            get { return _sessionResultsParticipantsViewModel; }
            set
            {
                SetProperty(ref _sessionResultsParticipantsViewModel, value);
            }
        }

        public SessionResultsSessionViewModel SessionResultsSessionViewModel
        {
            get { return _sessionResultsSessionViewModel; }
            set
            {
                SetProperty(ref _sessionResultsSessionViewModel, value);
            }
        }

        public GradingOptionsViewModel GradingOptionsViewModel
        {
            get { return _gradingOptionsViewModel; }
            set
            {
                SetProperty(ref _gradingOptionsViewModel, value);
            }
        }

        #endregion

        #region Section

        /// <summary>
        /// Exposes the section enum as an int for binding, for example 1 while the questions
        /// section is shown. ChangeSection raises the change notification for it by name.
        /// </summary>
        public int CurrentSection
        {
            get { return (int)this._currentSection; }
            set
            {
                int v = (int)this._currentSection;
                SetProperty(ref v, value);
            }
        }

        /// <summary>
        /// Asks the grading options view model to load its values before that panel is used.
        /// </summary>
        public void OpenGradingOptions()
        {
            GradingOptionsViewModel.SetValues();
        }

        /// <summary>
        /// These three click entry points only choose the target section; all the switching work
        /// happens in ChangeSection.
        /// </summary>
        public void ClickShowSessionResults()
        {
            ChangeSection(Section.Session);
        }

        public void ClickShowSessionResultsByQuestion()
        {
            ChangeSection(Section.Questions);
        }

        public void ClickShowSessionResultsByParticipant()
        {
            ChangeSection(Section.Participants);
        }
        /// <summary>
        /// The first switch tears down the section being left, and it must run before
        /// _currentSection is overwritten, because the old value is lost afterwards. The second
        /// switch sets up the new section. Calling it with the section already shown, as
        /// InitViewModel does, disables and then re-enables that section's handlers and reloads its
        /// data. A value outside the enum throws ArgumentOutOfRangeException from the first switch,
        /// before anything has changed.
        /// </summary>
        private void ChangeSection(Section s)
        {
            switch (_currentSection)
            {
                case Section.Session:
                    break;
                case Section.Questions:
                    // Leaving the questions section stops the statistics handlers and clears any
                    // selection in the constructed-response view.
                    SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.DisableHandlers();
                    SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.QuestionStatisticsConstructedViewModel.UnselectAll();
                    break;
                case Section.Participants:
                    SessionResultsParticipantsViewModel.DisableHandlers();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            _currentSection = s;
            switch (_currentSection)
            {
                case Section.Session:
                    // The question preview button is requested only for the questions section.
                    // ShowButtonQuestionPreview still forces it off while the session status is
                    // InLmsInProgress.
                    ShowButtonQuestionPreview(false);
                    SessionResultsSessionViewModel.UpdateParticipants();
                    break;
                case Section.Questions:
                    ShowButtonQuestionPreview(true);
                    // Rebuilds the by-question results and only then enables the statistics
                    // handlers, so handlers come on after the data is loaded.
                    SessionResultsQuestionsViewModel.ShowResultsByQuestion(ResultsMode.Session);
                    SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.EnableHandlers();
                    break;
                case Section.Participants:
                    // Loads the participant results first, then enables the participants view
                    // model's handlers; this mirrors the order used for the questions section.
                    SessionResultsParticipantsViewModel.ShowResultsByParticipant();
                    SessionResultsParticipantsViewModel.EnableHandlers();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // _currentSection is assigned directly rather than through SetProperty, so the change
            // notification for CurrentSection is raised here by name.
            RaisePropertyChanged("CurrentSection");
            // Asks the page script to hide the correction box after every section switch.
            ExecuteScriptFunction("srmv_hideCorrectBox");
        }

        #endregion

        #region Properties
        public string SessionManagementTitle
        {
            get { return _sessionManagementTitle; }
            set
            {
                SetProperty(ref _sessionManagementTitle, value);
            }
        }

        public string ResultsTypeLabel
        {
            get { return _resultsTypeLabel; }
            set
            {
                SetProperty(ref _resultsTypeLabel, value);
            }
        }

        public string TypeSessionLabel
        {
            get { return _typeSessionLabel; }
            set
            {
                SetProperty(ref _typeSessionLabel, value);
            }
        }

        /// <summary>
        /// Restore toggles Maximize and SetPin toggles PinEnable. Both toggles then broadcast the
        /// new value.
        /// </summary>
        public bool Maximize
        {
            get { return _Maximize; }
            set
            {
                SetProperty(ref _Maximize, value);
            }
        }


        public bool PinEnable
        {
            get { return _PinEnable; }
            set
            {
                SetProperty(ref _PinEnable, value);
            }
        }

        public string TypeQuestionsLabel
        {
            get { return _typeQuestionsLabel; }
            set
            {
                SetProperty(ref _typeQuestionsLabel, value);
            }
        }

        public string ChangeGradingOptionsLabel
        {
            get { return _changeGradingOptionsLabel; }
            set
            {
                SetProperty(ref _changeGradingOptionsLabel, value);
            }
        }

        /// <summary>
        /// ResultTypeSelected keeps this flag and ResultsQuestionSelected opposite to each other
        /// for values 0 and 1.
        /// </summary>
        public bool ResultsStudentsSelected
        {
            get { return _resultsStudentsSelected; }
            set
            {
                SetProperty(ref _resultsStudentsSelected, value);
            }
        }

        public bool ResultsQuestionSelected
        {
            get { return _resultsQuestionSelected; }
            set
            {
                SetProperty(ref _resultsQuestionSelected, value);
            }
        }

        public string TypeStudentLabel
        {
            get { return _typeStudentLabel; }
            set
            {
                SetProperty(ref _typeStudentLabel, value);
            }
        }

        public string ParticipantsTitle
        {
            get { return _participantsTitle; }
            set
            {
                SetProperty(ref _participantsTitle, value);
            }
        }

        public string BaseUrl
        {
            get { return _baseUrl; }
            set { SetProperty(ref _baseUrl, value); }
        }

        public bool IframeVisible
        {
            get { return _iFrameVisible; }
            set { SetProperty(ref _iFrameVisible, value); }
        }

        public bool ImgVisible
        {
            get { return _imgVisible; }
            set { SetProperty(ref _imgVisible, value); }
        }

        public string TextContent
        {
            get { return _textContent; }
            set
            {
                SetProperty(ref _textContent, value);
            }
        }
        public bool TextContentVisible
        {
            get { return _textContentVisible; }
            set
            {
                SetProperty(ref _textContentVisible, value);
            }
        }

        public string NumberOfQuestion
        {
            get { return _numberOfQuestion; }
            set
            {
                SetProperty(ref _numberOfQuestion, value);
            }
        }

        public string LTitle
        {
            get { return _ltItle; }
            set
            {
                SetProperty(ref _ltItle, value);
            }
        }

        #endregion

        #region Results section

        public string uploadResultsToLmsText
        {
            get { return _uploadResultsToLmsText; }
            set
            {
                SetProperty(ref _uploadResultsToLmsText, value);
            }
        }

        public string SaveResultsText
        {
            get { return _saveResultsText; }
            set
            {
                SetProperty(ref _saveResultsText, value);
            }
        }

        public string ExportResultsText
        {
            get { return _exportResultsText; }
            set
            {
                SetProperty(ref _exportResultsText, value);
            }
        }

        public string SaveSessionLabel
        {
            get { return _saveSessionLabel; }
            set
            {
                SetProperty(ref _saveSessionLabel, value);
            }
        }

        public string ExportResultsToHTMLLabel
        {
            get { return _exportResultsToHtmlLabel; }
            set
            {
                SetProperty(ref _exportResultsToHtmlLabel, value);
            }
        }

        public string ExportResultsToExcelLabel
        {
            get { return _exportResultsToExcelLabel; }
            set
            {
                SetProperty(ref _exportResultsToExcelLabel, value);
            }
        }

        public string ExportResultsToOpenOfficeLabel
        {
            get { return _exportResultsToOpenOfficeLabel; }
            set
            {
                SetProperty(ref _exportResultsToOpenOfficeLabel, value);
            }
        }

        public string ExportTestFlowLabel
        {
            get { return _exportTestFlowLabel; }
            set
            {
                SetProperty(ref _exportTestFlowLabel, value);
            }
        }

        public string DeleteResultsLabel
        {
            get { return _deleteResultsLabel; }
            set
            {
                SetProperty(ref _deleteResultsLabel, value);
            }
        }

        public string CloseLabel
        {
            get { return _closeLabel; }
            set
            {
                SetProperty(ref _closeLabel, value);
            }
        }

        /// <summary>
        /// Set to false on disconnect. It is copied from FlowBaseConfig.Conect when the LMS connect
        /// window reports Close.
        /// </summary>
        public bool IsConnected
        {
            get { return _IsConnected; }
            set
            {
                SetProperty(ref _IsConnected, value);
            }
        }

        /// <summary>
        /// Holds the server URL while connected and an empty string otherwise, as set in
        /// HandleEventWindowsLmsConnectMessage.
        /// </summary>
        public string DisconnectToLMSButtonLabel
        {
            get { return _DisconnectToLMSButtonLabel; }
            set
            {
                SetProperty(ref _DisconnectToLMSButtonLabel, value);
            }
        }

        public string SendToVpadLabel
        {
            get { return _SendToVpadLabel; }
            set
            {
                SetProperty(ref _SendToVpadLabel, value);
            }
        }

        #endregion

        #region Operation In Process
        /// <summary>
        /// Blocks the main area. It follows FlowBaseConfig.OperationInProcess, and it follows modal
        /// windows only while no operation is in process.
        /// </summary>
        public bool IsMainBlock
        {
            get { return _IsMainBlock; }
            set
            {
                SetProperty(ref _IsMainBlock, value);
            }
        }

        #endregion

        #region ResultType
        /// <summary>
        /// 0 selects participant results and 1 selects question results; any other value only
        /// stores the number. The SetProperty result is ignored, so setting the same value again
        /// still runs the refreshes. For example, setting 1 clears ResultsStudentsSelected, sets
        /// ResultsQuestionSelected and reloads the question list in Session mode.
        /// </summary>
        public int ResultTypeSelected
        {
            get { return _resultTypeSelected; }
            set
            {
                // The field is stored first because the checks below read the property, which must
                // already return the new value.
                SetProperty(ref _resultTypeSelected, value);

                if (ResultTypeSelected == 0)
                {
                    ResultsStudentsSelected = true;
                    ResultsQuestionSelected = false;
                    SessionResultsSessionViewModel.UpdateParticipants();
                    // For participant view, both the session participant list and the
                    // per-participant results are refreshed.
                    SessionResultsParticipantsViewModel.UpdateListOfParticipantsResults();
                }
                if (ResultTypeSelected == 1)
                {
                    ResultsStudentsSelected = false;
                    ResultsQuestionSelected = true;
                    SessionResultsQuestionsViewModel.UpdateQuestions(ResultsMode.Session);
                }
            }
        }
        
        
        #endregion

        #region Events
        
        /// <summary>
        /// Enable all the handlers of the events
        /// </summary>
        public void EnableHandlers()
        {
            // Visible doubles as the flag that handlers are registered. A second call without
            // DisableHandlers in between returns here and registers nothing more.
            if (Visible) return;

            messageRouter.AddHandler<DisconnectLmsMessage>(this.HandleDisconnectLmsMessage);
            messageRouter.AddHandler<ParticipantsUpdatedMessage>(this.HandleParticipantsUpdatedMessage);

            messageRouter.AddHandler<UpdateGradinOptionsMessage>(this.HandleUpdateGradinOptions);
            messageRouter.AddHandler<LoadsessionAndRefreshParticipantsListMessage>(this.HandleLoadsessionAndRefreshParticipantsListMessage);

            //Generaty Human Readable
            messageRouter.AddHandler<SessionResultsSaveFlowTestOpenPopupMessage>(this.HandleSessionResultsSaveFlowTestOpenPopupMessageHandler);
            
            //SENDING SESSION RESULTS TO VPAD
            messageRouter.AddHandler<ProgressSendingSessionResultsToVpadMessage>(this.HandleProgressSendingSessionResultsToVpadMessage);
            
            //LMS
            messageRouter.AddHandler<EventWindowsLmsConnectMessage>(this.HandleEventWindowsLmsConnectMessage);
            
            //OPEN/CLOSE WINDOWS EXPORT
            messageRouter.AddHandler<CloseOrCancelledExportActionMessage>(this.HandleCloseOrCancelledExportActionMessage);
            
            //STORE SENDING QUESTION OPEN PATH
            messageRouter.AddHandler<SendQuestionOpenFileSavedMessage>(this.HandleSendQuestionOpenFileSavedMessage);
            
            //Participants and session updates
            messageRouter.AddHandler<TestEndMessage>(this.HandleTestEndMessage);
            
            //OPERATION INPROCESS
            messageRouter.AddHandler<IsOperationInProcessMessage>(this.HandleOperationIsProcessMessage);
            // Both the operation-in-process message and the modal-window message feed IsMainBlock;
            // see the two handlers further down for how they combine.
            messageRouter.AddHandler<ModalWindowsIsShowingMessage>(this.HandleModalWindowsIsShowing);

            //Results Update
            messageRouter.AddHandler<QuestionEndProcessMessage>(this.HandleQuestionEndProcessMessage);
            messageRouter.AddHandler<QuestionUpdateTeacherCorrectAndStudentCommentMessage>(HandleQuestionUpdateTeacherCorrectAndStudentCommentMessage);

            // The flag is set only after all registrations, and DisableHandlers clears it again.
            Visible = true;
        }
        /// <summary>
        /// Disable all the handles of the events
        /// </summary>
        public void DisableHandlers()
        {
            // Removes the same set that EnableHandlers adds, with no Visible check. The
            // session-management handler from the constructor is not part of this set and stays
            // registered.
            messageRouter.RemoveHandler<DisconnectLmsMessage>(this.HandleDisconnectLmsMessage);
            messageRouter.RemoveHandler<ParticipantsUpdatedMessage>(this.HandleParticipantsUpdatedMessage);
            messageRouter.RemoveHandler<UpdateGradinOptionsMessage>(this.HandleUpdateGradinOptions);
            messageRouter.RemoveHandler<LoadsessionAndRefreshParticipantsListMessage>(this.HandleLoadsessionAndRefreshParticipantsListMessage);

            //Generaty Human Readable
            messageRouter.RemoveHandler<SessionResultsSaveFlowTestOpenPopupMessage>(this.HandleSessionResultsSaveFlowTestOpenPopupMessageHandler);

            //SENDING SESSION RESULTS TO VPAD
            messageRouter.RemoveHandler<ProgressSendingSessionResultsToVpadMessage>(this.HandleProgressSendingSessionResultsToVpadMessage);

            //LMS
            messageRouter.RemoveHandler<EventWindowsLmsConnectMessage>(this.HandleEventWindowsLmsConnectMessage);

            //OPEN/CLOSE WINDOWS EXPORT
            messageRouter.RemoveHandler<CloseOrCancelledExportActionMessage>(this.HandleCloseOrCancelledExportActionMessage);

            //STORE SENDING QUESTION OPEN PATH
            messageRouter.RemoveHandler<SendQuestionOpenFileSavedMessage>(this.HandleSendQuestionOpenFileSavedMessage);

            //Participants and session updates
            messageRouter.RemoveHandler<TestEndMessage>(this.HandleTestEndMessage);

            //OPERATION INPROCESS
            messageRouter.RemoveHandler<IsOperationInProcessMessage>(this.HandleOperationIsProcessMessage);
            messageRouter.RemoveHandler<ModalWindowsIsShowingMessage>(this.HandleModalWindowsIsShowing);

            //Results Update
            messageRouter.RemoveHandler<QuestionEndProcessMessage>(this.HandleQuestionEndProcessMessage);
            messageRouter.RemoveHandler<QuestionUpdateTeacherCorrectAndStudentCommentMessage>(HandleQuestionUpdateTeacherCorrectAndStudentCommentMessage);
            
            // Clearing the flag lets the next EnableHandlers call register everything again.
            Visible = false;
        }


        /// <summary>
        /// Only Open and Close do anything. Open runs InitViewModel, and Close removes this view
        /// model's handlers plus the question statistics handlers. Close, Restore and SetPin in
        /// this class send this same message type, so its Pin and Maximice events also arrive here
        /// and are ignored. An event value outside the listed cases throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void HandleEventWindowsSessionManagement(EventWindowsSessionManagement msg)
        {
            switch (msg.Event)
            {
                case EventWindows.Open:
                    InitViewModel();
                    break;
                case EventWindows.Hide:
                    break;
                case EventWindows.ShowAbout:
                    break;
                case EventWindows.Pin:
                    break;
                case EventWindows.Maximice:
                    break;
                case EventWindows.Close:
                    DisableHandlers();
                    SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.DisableHandlers();
                    break;
                case EventWindows.MainEnable:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Hides the constructed popup and the mask, then re-enters the current section to reload
        /// it. Only after that does it enable the handlers and refresh the session participant
        /// list.
        /// </summary>
        public void InitViewModel()
        {
            PopUpConstructedViewModel.Show = false;
            ShowAlert = false;
            ChangeSection(_currentSection);
            EnableHandlers();
            SessionResultsSessionViewModel.UpdateParticipants();
        }

        //OPERATION INPROCESS
        public void HandleOperationIsProcessMessage(IsOperationInProcessMessage msg)
        {
            // Mirrors the global in-process flag and drops the popup mask whenever an operation
            // starts or ends.
            IsMainBlock = FlowBaseConfig.OperationInProcess;
            ShowAlert = false;
        }
        public void HandleModalWindowsIsShowing(ModalWindowsIsShowingMessage msg)
        {
            // While an operation is in process, modal show and hide messages are ignored, so a
            // modal closing cannot unblock the main area in the middle of that operation.
            if (!FlowBaseConfig.OperationInProcess)
            {
                IsMainBlock = msg.Show;
            }
        }

        #region SessionUpdated
        
        /// <summary>
        /// Handles the event to the update the grading options
        /// </summary>
        /// <param name="msg">The empty message</param>
        private void HandleUpdateGradinOptions(UpdateGradinOptionsMessage msg)
        {
            // A grading option change only changes the session participant list, so that is the
            // only list refreshed.
            SessionResultsSessionViewModel.UpdateParticipants();
        }
        
        /// <summary>
        /// Manage the event to load the session info and refresh the current list
        /// </summary>
        /// <param name="msg">Empty message</param>
        private void HandleLoadsessionAndRefreshParticipantsListMessage(LoadsessionAndRefreshParticipantsListMessage msg)
        {
            // Refreshes the session participant list, then runs the section-aware refresh in
            // UpdateSessionResults.
            SessionResultsSessionViewModel.UpdateParticipants();
            UpdateSessionResults();
        }

        /// <summary>
        /// Handle the event of the question whom the test is ended
        /// </summary>
        /// <param name="msg">The empty message</param>
        private void HandleTestEndMessage(TestEndMessage msg)
        {
            // When a test ends, only the session participant list is reloaded.
            SessionResultsSessionViewModel.UpdateParticipants();
        }
        
        /// <summary>
        /// Handle the event to update the responses by the older system
        /// </summary>
        /// <param name="msg">Empty message</param>
        public void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            // Routes question-end results through the same section-aware refresh as a session
            // reload.
            UpdateSessionResults();
        }
        
        /// <summary>
        /// Updates the results by the current view
        /// </summary>
        private void UpdateSessionResults()
        {
            //Update device list
            SessionResultsSessionViewModel.UpdateParticipants();
            // After the session participant list, only the list of the visible section is
            // reloaded. There is no default case, so a value outside the three sections gets only
            // the first refresh.
            switch (_currentSection)
            {
                    case Section.Session:
                        SessionResultsSessionViewModel.UpdateParticipants();
                    break;
                    case Section.Questions:
                        SessionResultsQuestionsViewModel.UpdateQuestions(ResultsMode.Session);
                    break;
                    case Section.Participants:
                        SessionResultsParticipantsViewModel.UpdateListOfParticipantsResults();
                    break;
            }
        }
        
        
        /// <summary>
        /// Handle the event to update the teacher and student comments for a certain question
        /// </summary>
        /// <param name="msg">Empty message</param>
        public void HandleQuestionUpdateTeacherCorrectAndStudentCommentMessage(
            QuestionUpdateTeacherCorrectAndStudentCommentMessage msg)
        {
            //The session list
            this.SessionResultsSessionViewModel.UpdateParticipants();
        }
        
        /// <summary>
        /// Reloads the question list in Session mode, the same call the questions section uses in
        /// UpdateSessionResults.
        /// </summary>
        public void HandleQuestionStatsUpdateMessage(QuestionStatsUpdateMessage msg)
        {
            //Question list
            SessionResultsQuestionsViewModel.UpdateQuestions(ResultsMode.Session);
        }
        
        /// <summary>
        /// Participant changes touch both the session device list and the per-participant results,
        /// so both are reloaded.
        /// </summary>
        public void HandleParticipantsUpdatedMessage(ParticipantsUpdatedMessage msg)
        {
            //Device list
            SessionResultsSessionViewModel.UpdateParticipants();
            //Device list
            SessionResultsParticipantsViewModel.UpdateListOfParticipantsResults();
        }

        #endregion

        #endregion

        #region LMS

        /// <summary>
        /// When FlowBaseConfig.Conect is set, it opens the grade upload window directly. Otherwise
        /// it opens the connect window with OpenStudentGrades set to true.
        /// </summary>
        public void UploadResultsToLms()
        {
            if (FlowBaseConfig.Conect)
            {
                messageRouter.HandleMessage(new EventWindowsLmsUploadStudentGradesMessage { Event = EventWindows.Open });
            }
            else
            {
                messageRouter.HandleMessage(new EventWindowsLmsConnectMessage { Event = EventWindows.Open, OpenStudentGrades = true });
            }

        }

        /// <summary>
        /// Each step resolves SessionController from the container again. With no LMS client it
        /// returns without changing anything. Otherwise it disconnects the client, clears the
        /// client, the session's current course, the global flag and IsConnected, and then
        /// broadcasts DisconnectLmsMessage. While handlers are enabled, this instance receives that
        /// message too, in HandleDisconnectLmsMessage.
        /// </summary>
        public void DisconectToLMS()
        {
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient == null)
            {
                return;
            }

            ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.disconnect();

            ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient = null;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.currentLmsCourse = null;
            FlowBaseConfig.Conect = false;
            IsConnected = false;

            messageRouter.HandleMessage(new DisconnectLmsMessage());
        }

        /// <summary>
        /// Keeps IsConnected false whenever any part of the program announces a disconnect.
        /// </summary>
        public void HandleDisconnectLmsMessage(DisconnectLmsMessage msg)
        {
            IsConnected = false;
        }
        #endregion

        #region Export

        /// <summary>
        /// Hands the controller this view model as IExport plus two callbacks. AceptExportResults
        /// puts up the loading popup, and EndExportResultsToHTMLCallback replaces it with the
        /// saved-results message.
        /// </summary>
        public void ExportResultsToHTML()
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().ExportToHTML(this, EndExportResultsToHTMLCallback, AceptExportResults);
        }
        /// <summary>
        /// Shared loading step for the HTML, Excel and test exports. It switches the popup to
        /// LOADING with the export header and shows it together with the mask.
        /// </summary>
        public void AceptExportResults()
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
            PopUpViewModel.HeaderText = rm.GetString("qa_main_export_html"); ;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }
        /// <summary>
        /// Hides the loading popup, then reuses the same popup as a MESSAGE. Accept runs OpenFile
        /// on the stored path, and cancel runs backTo.
        /// </summary>
        public void EndExportResultsToHTMLCallback()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;

            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            PopUpViewModel.TextTitleSending = rm.GetString("sr_save_results_message_title"); ;
            PopUpViewModel.ContentMessage = rm.GetString("sr_save_results_message");
            PopUpViewModel.ClickAcceptButtonCallback = OpenFile;
            PopUpViewModel.ClickCancelButtonCallback = backTo;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        public void ExportResultsToExcel()
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().ExportSessionResultsToExcel(this, EndExportResultsToExcelCallback, AceptExportResults);
        }

        /// <summary>
        /// Sets the same saved-results message and callbacks as the HTML callback, without the hide
        /// step that the HTML version has first.
        /// </summary>
        public void EndExportResultsToExcelCallback()
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            PopUpViewModel.TextTitleSending = rm.GetString("sr_save_results_message_title"); ;
            PopUpViewModel.ContentMessage = rm.GetString("sr_save_results_message");
            PopUpViewModel.ClickAcceptButtonCallback = OpenFile;
            PopUpViewModel.ClickCancelButtonCallback = backTo;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        
        //Handler for cancel window Export ALL
        public void HandleCloseOrCancelledExportActionMessage(CloseOrCancelledExportActionMessage msg)
        {
            // A closed or cancelled export window removes whatever popup and mask this view model
            // was showing.
            this.PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        #region AnimationsJavascript
        /// <summary>
        /// JavaScript-escaped temp file path of a question's background image, set by
        /// LoadBackgroundImage for the page to read.
        /// </summary>
        public String CRExportBackgroundImage
        {
            get { return _exportBackgroundImage; }
            set
            {
                SetProperty(ref _exportBackgroundImage, value);
            }
        }

        private string _exportBackgroundImage;
        /// <summary>
        /// Each callback field holds one pending request, and a new request overwrites the previous
        /// one before it has been answered.
        /// </summary>
        private Action _backgroundImageLoadedCallback;
        private Action<string> _responseImageGeneratedCallback;

        /// <summary>
        /// For HTMLURL content, the remote image is copied to a temp file. Otherwise the content is
        /// read as a file name, converted to base64 and written back out as a temp image.
        /// JavaScriptStringEncode escapes the path for a script string, for example turning each
        /// backslash in a Windows path into two. The stored callback runs later through
        /// BackgroundImageLoadedExport.
        /// </summary>
        public void LoadBackgroundImage(FlowQuestion q, Action callback)
        {
            String content = q.getQuestionDefinition().QuestionExtContent;

            _backgroundImageLoadedCallback = callback;

            String tempFilename = string.Empty;

            if (q.getQuestionDefinition().QuestionExtContentType == FlowContentType.HTMLURL)
            {
                tempFilename = BaseImageUtils.UrlRemoteImageToTempImageFile(q.getQuestionDefinition().QuestionExtContent);
            }
            else
            {
                tempFilename = BaseImageUtils.Base64ToTempImageFile(BaseImageUtils.FilenameToBase64(content));
            }

            CRExportBackgroundImage = HttpUtility.JavaScriptStringEncode(tempFilename);
        }
        /// <summary>
        /// Precondition: LoadBackgroundImage must have stored a callback first, because invoking a
        /// null field throws NullReferenceException.
        /// </summary>
        public void BackgroundImageLoadedExport()
        {
            _backgroundImageLoadedCallback.Invoke();
        }

        /// <summary>
        /// Stores the callback, then builds the drawing data for the page. A null response returns
        /// before the script is called, so the callback is not invoked for that response. Double
        /// spaces are removed, and an empty response becomes an empty shapes root.
        /// </summary>
        public void GetResponseImage(FlowResponse r, Action<string> callback)
        {
            _responseImageGeneratedCallback = callback;

            var deviceId = ((FlowParticipant)r.TeachingSessionStudent).FlowDevice.DeviceId;
            var response = r.Response;
            if (response == null)
            {
                return;
            }

            response = response.Replace(("  "), String.Empty);
            XmlDocument xmlDoc = new XmlDocument();
            // Clearing XmlResolver means no external resources referenced by the response XML are
            // fetched while parsing.
            xmlDoc.XmlResolver = null;

            if (response == String.Empty)
            {
                response = "<shapes></shapes>";
            }
            xmlDoc.LoadXml(response);
            // Adding an empty shape element means a response with a single real shape still has
            // two shape elements, which Json.NET serializes as a JSON array. An empty response
            // becomes {"shapes":{"shape":null}}.
            XmlElement e = xmlDoc.CreateElement("shape");
            xmlDoc.ChildNodes[0].AppendChild(e);

            response = Newtonsoft.Json.JsonConvert.SerializeXmlNode(xmlDoc);
            // Newlines are stripped from the JSON before it is handed, with the device id, to the
            // page function that draws the response image.
            response = response.Replace("\n", String.Empty);

            ExecuteScriptFunction("srmv_generateImageFromResponse", deviceId, response);
        }

        /// <summary>
        /// Passes the base64 image from the page to the callback stored by the latest
        /// GetResponseImage call; that call must have run first.
        /// </summary>
        public void ResponseImageGenerated(string base64string)
        {
            _responseImageGeneratedCallback.Invoke(base64string);
        }

        #endregion

        /// <summary>
        /// Lets the questions view model continue its selection flow once the selected question's
        /// background image is ready.
        /// </summary>
        public void BackgroundImageSelectedQuestionLoaded()
        {
            _sessionResultsQuestionsViewModel.ContinueWithSelectedQuestion();
        }
        public void BackgroundImageAlreadyLoaded()
        {
        }

        #endregion

        /// <summary>
        /// With no questions in the session, it returns without showing a popup. Otherwise it sets
        /// up the test export dialog, whose accept button runs ExportSessionToFlowTest. The
        /// suggested maximum time is the sum of every question's MaxTime.
        /// </summary>
        public void ExportTestFlow()
        {
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions.Count <= 0)
            {
                return;
            }

            TimeSpan total = new TimeSpan();
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;

            PopUpViewModel.TextTitleSending = rm.GetString("sr_save_results_message_title");
            PopUpViewModel.ContentMessage = rm.GetString("sr_save_results_message");

            PopUpViewModel.ClickAcceptButtonCallback = ExportSessionToFlowTest;
            PopUpViewModel.ClickCancelButtonCallback = backTo;
            //Max time field
            total = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions.Cast<FlowQuestion>().Aggregate(total, (current, q) => current.Add(q.getQuestionDefinition().MaxTime));

            if (total.TotalSeconds == 0)
            {
                total = total + new TimeSpan(0,0,90);;
            }

            PopUpViewModel.setMaxTimeStr(total);

            PopUpViewModel.Show = true;
            ShowAlert = true;
        }
        /// <summary>
        /// Hides the dialog, then passes the entered author, title, maximum time, description and
        /// test id to the controller. SessionResultsSaveFlowTest reports the result, and
        /// AceptExportResults shows loading. Arguments are evaluated before the call, so clearing
        /// the fields afterwards does not change what was passed. It only prepares a blank form
        /// with the 90 s default for the next export.
        /// </summary>
        public void ExportSessionToFlowTest()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;

            ApplicationContainer.Instance.ResolveConcrete<SessionController>().SessionExportTestFlowMessage(PopUpViewModel.Author, PopUpViewModel.Title, PopUpViewModel.maxtimeTS, PopUpViewModel.Descripcio, PopUpViewModel.TestId, SessionResultsSaveFlowTest, AceptExportResults);

            PopUpViewModel.Author = string.Empty;
            PopUpViewModel.Title = string.Empty;
            PopUpViewModel.Descripcio = string.Empty;
            PopUpViewModel.TestId = string.Empty;
            PopUpViewModel.setMaxTimeStr(new TimeSpan(0, 0, 90));
        }



        #region Save results lms
        //PROGRESS SEND RESPONSES VPAD
        public void HandleProgressSendingSessionResultsToVpadMessage(
        ProgressSendingSessionResultsToVpadMessage msg)
        {
            // Shows the progress as the number plus a percent sign, for example "45" becomes
            // "45%". The popup and mask close only when Num compares equal to the string "100";
            // every other value leaves them open.
            this.PopUpViewModel.ProgressBar = msg.Num + "%";
            RaisePropertyChanged("ProgressBar");

            if (msg.Num.CompareTo("100") != 0)
            {
                return;
            }

            this.PopUpViewModel.Show = false;
            ShowAlert = false;
        }


        //RESPONSES TO LMS
        public void HandleEventWindowsLmsConnectMessage(EventWindowsLmsConnectMessage msg)
        {
            // Only the Close event of the LMS connect window is acted on. It copies the global
            // connected flag, and the button label becomes the configured server URL only while
            // connected. A null URL always leaves the label empty.
            if (msg.Event == EventWindows.Close)
            {
                IsConnected = FlowBaseConfig.Conect;
                if (Properties.Settings.Default.serverURL == null)
                {
                    DisconnectToLMSButtonLabel = string.Empty;
                }
                else
                {
                    DisconnectToLMSButtonLabel = IsConnected ? Properties.Settings.Default.serverURL : String.Empty;
                }
            }
        }
        #endregion


        #region Sendind to Vpad

        //Handle event to store the executable path
        public void HandleSendQuestionOpenFileSavedMessage(SendQuestionOpenFileSavedMessage msg)
        {
            // Remembers the saved file path so that the accept button of a later saved-results
            // popup can open it.
            file = msg.file;
        }

        /// <summary>
        /// Starts the stored path with Process.Start only when it is not empty. The path is cleared
        /// afterwards, so a later popup does not reopen the same file. The popup and mask are
        /// hidden either way.
        /// </summary>
        public void OpenFile()
        {
            if (!String.IsNullOrEmpty(this.file))
            {
                Process.Start(file);
            }
            file = string.Empty;
            this.PopUpViewModel.Show = false;

            ShowAlert = false;
        }

        /// <summary>
        /// Prepares the send dialog with the progress bar hidden at 0% and both option boxes
        /// checked; accept runs ClickSendToVpads.
        /// </summary>
        public void SendToVpad()
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            PopUpViewModel.IsProgressBarVisible = false;
            this.PopUpViewModel.ProgressBar = "0%";
            PopUpViewModel.ClickAcceptButtonCallback = ClickSendToVpads;
            PopUpViewModel.ClickCancelButtonCallback = backTo;
            PopUpViewModel.CheckAvg = true;
            PopUpViewModel.CheckDet = true;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }
        /// <summary>
        /// Shows the progress bar and broadcasts the request with the two chosen options.
        /// HandleProgressSendingSessionResultsToVpadMessage then moves the bar and closes the
        /// dialog at 100.
        /// </summary>
        public void ClickSendToVpads()
        {
            PopUpViewModel.IsProgressBarVisible = true;
            messageRouter.HandleMessage(new SendingSessionResultsToVpadMessage
            {
                cDetailedQuestions = PopUpViewModel.CheckDet,
                cSendAverage = PopUpViewModel.CheckAvg
            });
        }
        #endregion


        //back to the results
        public void backTo()
        {
            // Common cancel callback for the export and send dialogs: it hides the popup and the
            // mask without doing anything else.
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public void DeleteResults()
        {
            // Opens the clear-results warning dialog built in SendingResumenOfQuestionToVpad,
            // whose accept callback does the actual clearing.
            SendingResumenOfQuestionToVpad();
        }

        //Handlers for remvoe all questions dialog
        public void DiscardRemoveQuestion()
        {
            // Cancel path of the clear-results dialog; nothing is deleted.
            this.PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public void AcceptRemoveAllQuestions()
        {
            // The delete request is broadcast first. The local views are then hidden and reloaded,
            // with the question list emptied and the participant details removed.
            messageRouter.HandleMessage(new DeleteResultsMessage());
            PopUpViewModel.Show = false;
            ShowAlert = false;

            //Update view
            this.SessionResultsSessionViewModel.UpdateParticipants();
            this.SessionResultsQuestionsViewModel.RemoveAllQuestions();
            this.SessionResultsParticipantsViewModel.UpdateListOfParticipantsResults();
            this.SessionResultsParticipantsViewModel.RemoveParticipantInformation();
        }

        //Dialog for remove all questions
        public void SendingResumenOfQuestionToVpad()
        {
            // Builds the clear-results warning. Accept runs AcceptRemoveAllQuestions and cancel
            // runs DiscardRemoveQuestion.
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            PopUpViewModel.ContentMessage = rm.GetString("sr_main_clear_warining");
            PopUpViewModel.HeaderText = rm.GetString("sr_main_clear_warining_title");
            PopUpViewModel.ClickAcceptButtonCallback = AcceptRemoveAllQuestions;
            PopUpViewModel.ClickCancelButtonCallback = DiscardRemoveQuestion;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }


        /// <summary>
        /// Shows a loading popup with no text and sets IsSessionSave, so that the shared result
        /// callback shows the session-saved texts instead of the test-saved ones.
        /// </summary>
        public void SaveSession()
        {
            //Pop-up
            this.PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
            this.PopUpViewModel.ContentMessage = String.Empty;
            this.PopUpViewModel.HeaderText = string.Empty;
            this.PopUpViewModel.ClickAcceptButtonCallback = HidePopUp;
            this.PopUpViewModel.Show = true;

            ShowAlert = true;
            IsSessionSave = true;

            //Save
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().SaveSession(SessionResultsSaveFlowTest);
        }
        /// <summary>
        /// Set by SaveSession and cleared only in the success branches of the two result handlers
        /// below.
        /// </summary>
        private bool IsSessionSave;

        /// <summary>
        /// Result callback shared by session save and test export. It closes the loading popup and
        /// reopens it as a MESSAGE on success or as an ERROR on failure. FileError and
        /// UnauthorizedAccessException show the same file error text. An error code not listed in
        /// the switch leaves ContentMessage as it was.
        /// </summary>
        public void SessionResultsSaveFlowTest(bool IsError, FlowErrorCodes ErrorCode)
        {
            //Pop-up
            this.PopUpViewModel.Show = false;
            ShowAlert = false;

            //Save is OK
            if (!IsError)
            {
                this.PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;

                if (IsSessionSave)
                {
                    this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_saved_ok");
                    this.PopUpViewModel.HeaderText = rm.GetString("native_dialog_save_session_on_file");
                    
                    IsSessionSave = false;
                }
                else
                {
                    this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_testsaved");
                    this.PopUpViewModel.HeaderText = rm.GetString("sr_main_testsaved_title");
                }

                this.PopUpViewModel.ClickAcceptButtonCallback = HidePopUp;
                this.PopUpViewModel.Show = true;

                ShowAlert = true;
            }
            //Error
            else
            {
                this.PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
                this.PopUpViewModel.HeaderText = rm.GetString("sr_main_testsaveerror_title");

                this.PopUpViewModel.ClickAcceptButtonCallback = HidePopUp;

                switch (ErrorCode)
                {
                    case FlowErrorCodes.Exception:
                        this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_testsaveerror_exception");
                        break;
                    case FlowErrorCodes.FileError:
                        this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_testsaveerror_fileerror");
                        break;
                    case FlowErrorCodes.UnauthorizedAccessException:
                        this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_testsaveerror_fileerror");
                        break;
                }
                this.PopUpViewModel.Show = true;
                ShowAlert = true;
            }
        }

        /// <summary>
        /// Same result handling as SessionResultsSaveFlowTest, but driven by a router message. It
        /// shares the IsSessionSave flag with that callback.
        /// </summary>
        public void HandleSessionResultsSaveFlowTestOpenPopupMessageHandler(SessionResultsSaveFlowTestOpenPopupMessage message)
        {
            //Pop-up
            this.PopUpViewModel.Show = false;
            ShowAlert = false;

            //Save is OK
            if (!message.IsError)
            {
                this.PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;

                if (IsSessionSave)
                {
                    this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_saved_ok");
                    this.PopUpViewModel.HeaderText = rm.GetString("native_dialog_save_session_on_file");

                    IsSessionSave = false;
                }
                else
                {
                    this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_testsaved");
                    this.PopUpViewModel.HeaderText = rm.GetString("sr_main_testsaved_title");
                }

                this.PopUpViewModel.ClickAcceptButtonCallback = HidePopUp;
                this.PopUpViewModel.Show = true;

                ShowAlert = true;
            }
            //Error
            else
            {
                this.PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
                this.PopUpViewModel.HeaderText = rm.GetString("sr_main_testsaveerror_title");

                this.PopUpViewModel.ClickAcceptButtonCallback = HidePopUp;

                switch (message.ErrorCode)
                {
                    case FlowErrorCodes.Exception:
                        this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_testsaveerror_exception");
                        break;
                    case FlowErrorCodes.FileError:
                        this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_testsaveerror_fileerror");
                        break;
                    case FlowErrorCodes.UnauthorizedAccessException:
                        this.PopUpViewModel.ContentMessage = rm.GetString("sr_main_testsaveerror_fileerror");
                        break;
                }
                this.PopUpViewModel.Show = true;
                ShowAlert = true;
            }
        }

        /// <summary>
        /// Accept callback of the save result popups; it hides the popup and the mask.
        /// </summary>
        public void HidePopUp()
        {
            this.PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        #region Window status
        //Close
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            // Touch mode adds the touchMode class to the header's class list.
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }
        /// <summary>
        /// Does not remove handlers directly. It posts a Close event that
        /// HandleEventWindowsSessionManagement, registered in the constructor, turns into
        /// DisableHandlers.
        /// </summary>
        public override void Close()
        {
            messageRouter.HandleMessage(new EventWindowsSessionManagement { Event = EventWindows.Close });
        }
        public void Minimize()
        {
        }
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization();
        }
        
        /// <summary>
        /// Flips Maximize and broadcasts the new value with the Maximice event, which this class's
        /// own session-management handler ignores.
        /// </summary>
        public void Restore()
        {
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsSessionManagement { Maximize = this.Maximize, Event = EventWindows.Maximice });
        }
        //Pin
        public void SetPin()
        {
            // Flips PinEnable and broadcasts the new value with the Pin event, in the same way
            // Restore does for Maximize.
            PinEnable = !PinEnable;
            messageRouter.HandleMessage(new EventWindowsSessionManagement { Pin = this.PinEnable, Event = EventWindows.Pin });
        }
        #endregion

        #region PopUp Constructed
        //CRViewManager POPUP
        public PopUpConstructedViewModel PopUpConstructedViewModel
        {
            get { return _popUpConstructedViewModel; }
            set
            {
                SetProperty(ref _popUpConstructedViewModel, value);
            }
        }
        private PopUpConstructedViewModel _popUpConstructedViewModel;
        /// <summary>
        /// The student id and question number kept between ClickShowConstructedViewer and
        /// BackgroundImageLoaded, which the page triggers in sequence.
        /// </summary>
        private string _constructedStudentId;
        private string _constructedQuestiontId;
        public bool ShowCorrectTeacherOption
        {
            get { return _showCorrectTeacherOption; }
            set
            {
                SetProperty(ref _showCorrectTeacherOption, value);
            }
        }


        private bool _showCorrectTeacherOption;
        private FlowResponse _constructedResponse;

        /// <summary>
        /// Requires _currentQuestion to be set, usually through SelectQuestion. A response with no
        /// text stops here and opens nothing. Otherwise it stores the ids and prepares the
        /// background temp file the same way as LoadBackgroundImage. It then asks the page to load
        /// that image for this question and student.
        /// </summary>
        public void ClickShowConstructedViewer(String studentId)
        {
            var q = _currentQuestion;
            var r = q.GetResponseByStudentId(studentId);
            if (r.Response == null)
            {
                return;
            }

            _constructedStudentId = studentId;
            _constructedQuestiontId = q.QuestionNumber.ToString();

            var tempFilename = q.getQuestionDefinition().QuestionExtContentType == FlowContentType.HTMLURL ? BaseImageUtils.UrlRemoteImageToTempImageFile(q.getQuestionDefinition().QuestionExtContent) : BaseImageUtils.Base64ToTempImageFile(BaseImageUtils.FilenameToBase64(q.getQuestionDefinition().QuestionExtContent));
            ExecuteScriptFunction("pucv_loadImage",
                HttpUtility.JavaScriptStringEncode(tempFilename), _constructedQuestiontId, _constructedStudentId);
        }
        /// <summary>
        /// Looks the response up again by the stored student id and returns if it has no text.
        /// Otherwise it initialises the viewer with the student id, the full name as "First Last",
        /// the question content, the student comment and the response value. Both script flags are
        /// passed as false, and drawing the shapes follows.
        /// </summary>
        public void BackgroundImageLoaded()
        {
            var q = _currentQuestion;
            _constructedResponse = q.GetResponseByStudentId(_constructedStudentId);
            if (_constructedResponse.Response == null)
            {
                return;
            }

            ExecuteScriptFunction(
                "pucv_init",
                _constructedStudentId,
                _constructedResponse.TeachingSessionStudent.Student.FirstName + " " + _constructedResponse.TeachingSessionStudent.Student.LastName,
                q.getQuestionDefinition().QuestionExtContent,
                false, //UseOriginalCanvasSize
                q.GetResponseByStudentId(_constructedStudentId).Comment,
                false, //ShowCorrectAnswer
                q.GetResponseByStudentId(_constructedStudentId).Value
            );
            PopupConstructedInitFinished();
        }
        /// <summary>
        /// Double spaces are removed first. A response shorter than "&lt;shapes&gt;" (8 characters)
        /// returns without showing the popup. The first 9 characters must contain the root tag, so
        /// "&lt;shapes&gt;&lt;line/&gt;&lt;/shapes&gt;" passes because its prefix is
        /// "&lt;shapes&gt;&lt;". Each child of the shapes root is serialized to JSON and drawn
        /// separately. Other text draws no shapes, but the popup is still shown and resized.
        /// </summary>
        public void PopupConstructedInitFinished()
        {
            string response = _constructedResponse.Response.Replace(("  "), String.Empty);
            String doc = "<shapes>";
            if (response.Length < doc.Length) return;
            String firsts = response.Substring(0, doc.Length + 1);
            if (firsts.Contains(doc))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(response);
                XmlNodeList nodeList = xmlDoc.SelectNodes("/shapes/*");

                if (nodeList != null)
                    foreach (XmlNode node in nodeList)
                    {
                        ExecuteScriptFunction("pucv_drawShape", Newtonsoft.Json.JsonConvert.SerializeXmlNode(node));
                    }
            }
            PopUpConstructedViewModel.Show = true;
            ExecuteScriptFunction("pucv_completeResize");
        }
        #endregion

        //Detail by question
        public void GoToSelectedQuestionDetail(String questionNumber)
        {
            // Switches section first, so the statistics handlers are enabled before the question
            // is selected.
            ClickShowSessionResultsByQuestion();
            SessionResultsQuestionsViewModel.GetSelectedQuestionById(questionNumber);
        }

        //Detail by participant
        public void GoToSelectedParticipantDetail(String studentId)
        {
            // Switches to the participants section first, then selects the student's question
            // statistics.
            ClickShowSessionResultsByParticipant();
            SessionResultsParticipantsViewModel.SelectShowQuestionStatistics(studentId);
        }

        #region TeacherComment
        public TeacherCommentViewModel TeacherCommentViewModel
        {
            get { return _teacherCommentViewModel; }
            set
            {
                SetProperty(ref _teacherCommentViewModel, value);
            }
        }

        private TeacherCommentViewModel _teacherCommentViewModel;

        /// <summary>
        /// Values set from strings by the setters below. int.Parse throws FormatException when a
        /// string is not a whole number.
        /// </summary>
        private int _top;
        private int _left;
        private int _height;
        private int _correctionBoxHeight;

        public void SetCorrectionBoxHeight(string height)
        {
            this._correctionBoxHeight = int.Parse(height);
        }
        public void SetWindowHeight(string height)
        {
            this._height = int.Parse(height);
        }
        public void SetTop(string top)
        {
            this._top = int.Parse(top);
        }
        public void SetLeft(string left)
        {
            this._left = int.Parse(left);
        }

        /// <summary>
        /// If the box would extend past the window, it moves to the top. For example, top 500, box
        /// height 300 and window height 700 give 800 &gt; 700, so top becomes 0. The stored _top
        /// itself is overwritten.
        /// </summary>
        public void PositionTeacherComment()
        {
            if (this._top + this._correctionBoxHeight > this._height)
            {
                this._top = 0;
            }

            this.ExecuteScriptFunction("srmv_positionCorrectBox", this._top, this._left);
        }

        /// <summary>
        /// Parses the number once per question. If several questions share the number, the last one
        /// wins. With no match, _currentQuestion keeps its previous value, and a non-numeric string
        /// throws FormatException.
        /// </summary>
        public void SelectQuestion(String number)
        {
            foreach (FlowQuestion q in ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions)
            {
                if (q.QuestionNumber == int.Parse(number))
                {
                    _currentQuestion = q;
                }
            }
        }

        /// <summary>
        /// Each click toggles the box, and a click that closes it stops here. Otherwise it fills
        /// the box from the response of the given device and wires SaveEvaluation as the save
        /// callback. Constructed is only ever set to true in this method. For ShortAnswer questions
        /// the box becomes read-only with both grades shown as "0". RefreshValues runs last, after
        /// every field is set.
        /// </summary>
        public void ClickShowTeacherComment(String deviceId)
        {
            TeacherCommentViewModel.Selected = !TeacherCommentViewModel.Selected;
            if (!TeacherCommentViewModel.Selected) return;

            if (_currentQuestion == null)
            {
                _currentQuestion = SessionResultsQuestionsViewModel.SelectedQuestion;
            }

            if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
            {
                TeacherCommentViewModel.Constructed = true;
            }

            FlowResponse r = _currentQuestion.GetResponseByDeviceId(deviceId);
            TeacherCommentViewModel.QuestionValue = ((FlowQuestion)r.TeachingSessionQuestion).getQuestionDefinition().Value;
            TeacherCommentViewModel.gradeTextNota = r.Value.ToString();
            TeacherCommentViewModel.GradeTeacher = r.TeacherValue.ToString();
            TeacherCommentViewModel.TeacherComment = r.TeacherComment;
            TeacherCommentViewModel.StudentComment = r.Comment;
            TeacherCommentViewModel.resp = r;
            TeacherCommentViewModel.SaveEvaluationCallback = SaveEvaluation;
            TeacherCommentViewModel.Selected = true;

            if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.ShortAnswer)
            {
                TeacherCommentViewModel.ReadOnly = true;
                TeacherCommentViewModel.GradeTeacher = "0";
                TeacherCommentViewModel.gradeTextNota = "0";
            }
            else
                TeacherCommentViewModel.ReadOnly = false;

            TeacherCommentViewModel.RefreshValues();
        }

        /// <summary>
        /// After a grade is saved, it reloads whatever the current section shows. In the questions
        /// section, constructed-response questions also refresh the control box for this device and
        /// student.
        /// </summary>
        private void SaveEvaluation(string deviceId, string studentId)
        {
            switch (_currentSection)
            {
                    case Section.Session:
                    SessionResultsSessionViewModel.UpdateParticipants();
                    break;
                    case Section.Questions:
                    SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.QuestionStatisticsParticipantsViewModel.UpdateParticipants();
                    if (_currentQuestion.Question.QuestionType == QuestionType.ConstructedResponse)
                    {
                        SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.QuestionStatisticsConstructedViewModel.CRViewManagerViewModel.RefreshControlBox(deviceId, studentId);
                    }
                    break;
                    case Section.Participants:
                    SessionResultsParticipantsViewModel.SelectShowQuestionStatistics(studentId);
                    break;
            }
        }

        #endregion

        #region SRQuestionPreviewLoader

        private void ShowButtonQuestionPreview(bool enable)
        {
            // While the session is InLmsInProgress, the preview stays off whatever enable asks
            // for.
            if(ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowSessionStatus.InLmsInProgress)
            {
                SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.IfInSessionManagement = false;
            }
            else
            {
                SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.IfInSessionManagement = enable;
            }
        }
        #endregion

        #region Popup
        /// <summary>
        /// Single popup shared by every dialog in this class. Each flow sets its type, texts and
        /// callbacks before showing it.
        /// </summary>
        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set
            {
                SetProperty(ref _popUpViewModel, value);
            }
        }
        
        private PopUpViewModel _popUpViewModel;
        
        //PopUp Mask
        public bool ShowAlert
        {
            get { return _showAlert; }
            set
            {
                SetProperty(ref _showAlert, value);
            }
        }

        /// <summary>
        /// Mask flag that is set and cleared together with the popup in every dialog flow.
        /// </summary>
        private bool _showAlert = false;

        #endregion
        #region DragDrop

        /// <summary>
        /// Takes the drag text from the visible section's view model. For a value outside the three
        /// sections, the text stays empty. The drag is started through the platform host.
        /// </summary>
        public void StartTextDragOperation()
        {
            var text = string.Empty;
            switch (_currentSection)
            {
                case Section.Session:
                    text = this.SessionResultsSessionViewModel.GetDragText();
                    break;
                case Section.Questions:
                    text = this.SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.GetDragText();
                    break;
                case Section.Participants:
                    text = this.SessionResultsParticipantsViewModel.GetDragText();
                    break;
            }
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().BeginDrag(text);
        }
        /// <summary>
        /// In the questions and participants sections, it stops when nothing is selected; the
        /// session section has no such check. boundaries must be four comma-separated integers,
        /// left, top, width and height. For example, "10,20,300,150" starts a drag of Rectangle(10,
        /// 20, 300, 150). A count other than four, or a part that fails int.Parse, is logged and
        /// ignored.
        /// </summary>
        public void StartGraphDragOperation(string boundaries)
        {
            switch (_currentSection)
            {
                case Section.Questions:
                    if (this.SessionResultsQuestionsViewModel.SelectedQuestion == null) { return; }
                    break;
                case Section.Participants:
                    if (this.SessionResultsParticipantsViewModel.CurrentParticipant == null) { return; }
                    break;
            }
            if (boundaries == null) return;

            var parts = boundaries.Split(',');
            if (parts.Length != 4)
            {
                log.Debug("StartGraphDragOperation: " + boundaries + "-> wrong values");
                return;
            }

            var left = 0; var top = 0; var width = 0; var height = 0;
            try
            {
                left = int.Parse(parts[0]);
                top = int.Parse(parts[1]);
                width = int.Parse(parts[2]);
                height = int.Parse(parts[3]);
            }
            catch (Exception)
            {
                log.Debug("StartGraphDragOperation: " + boundaries + "-> wrong values");
                return;
            }

            log.Debug("StartGraphDragOperation: " + boundaries + "-> " + left + ", " + top + ", " + width + ", " + height);

            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().BeginDrag(new Rectangle(left, top, width, height));
        }

        #endregion
    }
}
