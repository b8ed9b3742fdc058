/*
 * Drives a test-results window that has three sections: whole-test graphs, per-question results
 * and per-participant results. It also runs a teacher-correction box and a viewer for constructed
 * responses. Window events and test-end messages arrive through messageRouter. Test-start and
 * response messages are handled only between EnableHandlers and DisableHandlers. ChangeSection
 * tears down the outgoing section's child handlers, switches _currentSection and sets up the
 * incoming one. UpdateStatistics then refreshes whatever _currentSection names. The Test section
 * builds response counts per question and per student from SessionController and pushes them to
 * the page through ExecuteScriptFunction. The constructed-response viewer needs a fixed order:
 * _currentQuestion must be set first, then ClickShowConstructedViewer stores the student, then
 * BackgroundImageLoaded draws that student's shapes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using Newtonsoft.Json;

namespace garviNo.Flow.ViewModels
{
    public class TestResultsMainViewModel : FlowViewModel
    {
        /// <summary>
        /// Set by SelectQuestion, or taken from SessionResultsQuestionsViewModel.SelectedQuestion
        /// when the teacher box opens with no question chosen. ClickShowConstructedViewer and
        /// BackgroundImageLoaded read it without a null check, so one of those must run before
        /// them.
        /// </summary>
        private FlowQuestion _currentQuestion;

        /// <summary>
        /// The numeric values 0, 1 and 2 reach the view through CurrentSection as an int, so
        /// reordering the members changes what the view sees.
        /// </summary>
        public enum Section
        {
            Test,
            Questions,
            Participants
        }
        private SessionResultsQuestionsViewModel _sessionResultsQuestionsViewModel;
        private SessionResultsParticipantsViewModel _sessionResultsParticipantsViewModel;
        private SessionResultsSessionViewModel _sessionResultsSessionViewModel;
        /// <summary>
        /// Pairs of student id and the number of responses from that student's device.
        /// UpdateStudentStatistics rebuilds it, and it is read through StudentStats.
        /// </summary>
        private List<KeyValuePair<string, double>> _studentStats = new List<KeyValuePair<string, double>>();
        /// <summary>
        /// Pairs of question number, as a string, and the number of responses to that question.
        /// Unsupported questions are left out. UpdateQuestionStatistics rebuilds it.
        /// </summary>
        private List<KeyValuePair<string, double>> _questionStats = new List<KeyValuePair<string, double>>();

        private bool _Maximize;
        private bool _PinEnable;

        /// <summary>
        /// UpdateParticipants replaces this with a new list instead of clearing it, so the
        /// Participants getter locks whichever instance it started on.
        /// </summary>
        private List<SessionResultsSessionParticipantViewModel> _participants;

        /// <summary>
        /// Starts as Test, the first enum member, until ChangeSection assigns another section.
        /// </summary>
        private Section _currentSection;

        private string _testResultsTitle;
        private string _typeTestLabel;
        private string _typeQuestionsLabel;
        private string _typeStudentsLabel;

        PopUpContentViewerViewModel _popUpContentViewerViewModel;
        PopUpConstructedViewModel _popUpConstructedViewModel;
        bool _showCorrectTeacherOption;
        PopUpViewModel _popUpViewModel;
        TeacherCommentViewModel _teacherCommentViewModel;
        /// <summary>
        /// _top, _left, _height and _correctionBoxHeight hold view-reported pixel values set
        /// through the string setters below. PositionTeacherComment reads them.
        /// </summary>
        int _top;
        int _left;
        int _height;
        int _correctionBoxHeight;
        /// <summary>
        /// Written by ClickShowConstructedViewer and read back in BackgroundImageLoaded, which runs
        /// as a separate later call.
        /// </summary>
        private string _constructedStudentId;
        private string _constructedQuestiontId;

        /// <summary>
        /// Only the window-event and test-end handlers are registered here. Test-start and response
        /// handlers wait for EnableHandlers.
        /// </summary>
        public TestResultsMainViewModel()
        {
            _participants = new List<SessionResultsSessionParticipantViewModel>();

            this.SessionResultsSessionViewModel = new SessionResultsSessionViewModel();
            this.SessionResultsParticipantsViewModel = new SessionResultsParticipantsViewModel(ResultsMode.Test);
            this.SessionResultsQuestionsViewModel = new SessionResultsQuestionsViewModel(ResultsMode.Test);

            messageRouter.AddHandler<EventWindowsTestResultsMessage>(HandleEventWindowsTestResultsMessage);

            messageRouter.AddHandler<TestEndMessage>(HandleTestEndMessage);

            PopUpViewModel = new PopUpViewModel();
            this.PopUpContentViewerViewModel = new PopUpContentViewerViewModel();
            this.PopUpConstructedViewModel = new PopUpConstructedViewModel();
            TeacherCommentViewModel = new TeacherCommentViewModel();

            // Stays false until HandleTestEndMessage sets it.
            ShowCorrectTeacherOption = false;

            // Fills the title and the three section labels from rm keys before any view binds to
            // them.
            ChangeStringsLocalization();


        }

        #region Properties
        public SessionResultsQuestionsViewModel SessionResultsQuestionsViewModel
        {
            get { return _sessionResultsQuestionsViewModel; }
            set { SetProperty<SessionResultsQuestionsViewModel>("SessionResultsQuestionsViewModel", ref _sessionResultsQuestionsViewModel, value); }
        }

        public SessionResultsParticipantsViewModel SessionResultsParticipantsViewModel
        {
            get { return _sessionResultsParticipantsViewModel; }
            set { SetProperty<SessionResultsParticipantsViewModel>("SessionResultsParticipantsViewModel", ref _sessionResultsParticipantsViewModel, value); }
        }

        public SessionResultsSessionViewModel SessionResultsSessionViewModel
        {
            get { return _sessionResultsSessionViewModel; }
            set { SetProperty<SessionResultsSessionViewModel>("SessionResultsSessionViewModel", ref _sessionResultsSessionViewModel, value); }
        }

        /// <summary>
        /// Copies the list into an array under the lock and then yields from the copy. Enumeration
        /// therefore continues on that snapshot after the lock is released.
        /// </summary>
        public IEnumerable<KeyValuePair<string, double>> StudentStats
        {
            get {
                var sstats = new KeyValuePair<string, double>[_studentStats.Count];
                lock (_studentStats) { _studentStats.CopyTo(sstats, 0); }
                foreach(var kvp in sstats)
                    yield return kvp; } 
        }

        public IEnumerable<KeyValuePair<string, double>> QuestionStats
        {
            // Holds the lock on _questionStats for the whole enumeration, while the caller
            // iterates. StudentStats instead iterates a copy.
            get { lock(_questionStats) { foreach(var kvp in _questionStats) yield return kvp; } }
        }

        public bool Maximize
        {
            get { return _Maximize; }
            set { SetProperty<bool>("Maximize", ref _Maximize, value); }
        }

        public bool PinEnable
        {
            get { return _PinEnable; }
            set { SetProperty<bool>("PinEnable", ref _PinEnable, value); }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Visible acts as the guard: a second call while visible registers nothing, so the
        /// handlers are not added twice.
        /// </summary>
        public void EnableHandlers()
        {
            if (Visible)
                return;

            messageRouter.AddHandler<TestStartMessage>(HandleTestStartMessage);
            messageRouter.AddHandler<ResponseReceivedMessage>(HandleResponseReceivedMessage);

            Visible = true;
        }

        public void DisableHandlers()
        {
            // We always enable the test start handler, because we need to know when they change test
            messageRouter.AddHandler<TestStartMessage>(HandleTestStartMessage);
            // Stops the graph refresh on each response while the window is hidden.
            messageRouter.RemoveHandler<ResponseReceivedMessage>(HandleResponseReceivedMessage);

            // Tears down the current section's child handlers the same way the first switch in
            // ChangeSection does. _currentSection is left unchanged, so the next ChangeSection
            // tears down that section again.
            switch (_currentSection)
            {
                case Section.Test:
                    break;

                case Section.Questions:
                    SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.DisableHandlers();
                    SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.QuestionStatisticsConstructedViewModel.UnselectAll();
                    break;

                case Section.Participants:
                    SessionResultsParticipantsViewModel.DisableHandlers();
                    break;

                default:
                    // Reached only if _currentSection holds a value outside the three defined
                    // members.
                    throw new ArgumentOutOfRangeException();
            }

            Visible = false;
            
        }

        public void ViewIsReady()
        {
        }

        public void HandleEventWindowsTestResultsMessage(EventWindowsTestResultsMessage msg)
        {
            // Only OpenTestResults and Close change state; the other listed events are accepted
            // and ignored, and any undefined value throws.
            switch (msg.Event)
            {
                case EventWindows.OpenTestResults:
                    ClickShowSessionResultsByQuestion();
                    // ChangeSection has already set Questions, so the UpdateStatistics call below
                    // takes the Questions branch and refreshes the question list.
                    _currentSection = Section.Questions;
                    RaisePropertyChanged("CurrentSection");

                    UpdateStatistics(true);

                    // Runs last, so response handling starts only after the question list is
                    // built. It does nothing if the window is already Visible.
                    EnableHandlers();
                    break;

                case EventWindows.Open:
                    break;

                case EventWindows.Pin:
                    break;

                case EventWindows.Maximice:
                    break;

                case EventWindows.Restore:
                    break;

                case EventWindows.Close:
                    // Close() sends this same message, so closing from the view model and closing
                    // from outside both end here.
                    DisableHandlers();
                    break;

                case EventWindows.OpenSessionResults:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Order matters. ChangeSection(Test) first tears down the old section's handlers and draws
        /// the Test graphs. The child view models are then reinitialised with the mode. Finally
        /// UpdateStatistics redraws the Test graphs against the reinitialised children.
        /// </summary>
        private void InitTestResults(ResultsMode mode)
        {
            // Staring a new test implies we are back to test view
            ChangeSection(Section.Test);
            SessionResultsQuestionsViewModel.InitViewModel(mode);
            SessionResultsParticipantsViewModel.InitViewModel();
            UpdateStatistics(true);
        }

        /// <summary>
        /// should update the students and question stats
        /// </summary>
        /// <param name="msg"></param>
        private void HandleTestStartMessage(TestStartMessage msg)
        {
            InitTestResults(ResultsMode.Test);
        }

        /// <summary>
        /// Handle the ending of a test, and call all the methods to initialize the results.
        /// </summary>
        /// <param name="msg"></param>
        private void HandleTestEndMessage(TestEndMessage msg)
        {
            // Finalize the test
            InitTestResults(ResultsMode.TestEnded);

            // Shown only from test end onward. The constructor leaves it false.
            ShowCorrectTeacherOption = true;
        }

        public IEnumerable<SessionResultsSessionParticipantViewModel> Participants
        {
            get
            {
                // Locks the list instance current when enumeration begins. If UpdateParticipants
                // swaps in a new list meanwhile, this enumeration keeps the old one.
                lock( _participants ){
                    foreach(var p in _participants)
                        yield return p;
                }
            }
        }


        /// <summary>
        /// Update statistical charts.
        /// </summary>
        /// <param name="msg"></param>
        private void HandleResponseReceivedMessage(ResponseReceivedMessage msg)
        {
            // Every response causes a full rebuild with reset set to true, for whichever section
            // is showing.
            UpdateStatistics(true);
        }

        /// <summary>
        /// Updates the statistics charts and columns (question list and participants list)
        /// </summary>
        /// <param name="reset"></param>
        private void UpdateStatistics(bool reset)
        {
            // There is no default branch, so an undefined section value refreshes nothing here
            // instead of throwing as ChangeSection does.
            switch( _currentSection)
            {
                case Section.Test:
                    UpdateTestStatistics(reset);
                    break;

                case Section.Questions:
                    this.SessionResultsQuestionsViewModel.UpdateQuestionList();
                    break;

                case Section.Participants:
                    this.SessionResultsParticipantsViewModel.UpdateParticipantsList();
                    break;
            }
        }

        private void UpdateTestStatistics(bool reset)
        {
            UpdateQuestionStatistics(reset);
            UpdateStudentStatistics(reset);
        }

        private void UpdateQuestionStatistics(bool reset)
        {
            // Each call resolves SessionController from the container again, here and inside the
            // query below.
            var questions = ApplicationContainer.Instance.ResolveConcrete<SessionController>().GetQuestionsFromCurrentTest();

            _questionStats.Clear();
            // Unsupported questions are filtered out before counting. Each remaining question is
            // counted by its definition's InternalId and keyed by QuestionNumber. Example:
            // questions 1, 2 and 3, with 2 Unsupported, 1 having 5 responses and 3 having 3, give
            // [("1",5),("3",3)].
            foreach(var i in from a in (from q in questions
                            where q.Question.QuestionType != QuestionType.Unsupported 
                            select new { q, numResponses = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.getNumberOfResponsesByInternalId(q.getQuestionDefinition().InternalId) })
                            select new KeyValuePair<string, double>(a.q.QuestionNumber.ToString(), a.numResponses))
                _questionStats.Add(i);


            RaisePropertyChanged("QuestionStats");

            // Passes the reset flag through to the page's graph function after the property
            // notification.
            ExecuteScriptFunction("updateQuestionsGraph", reset);
        }

        private void UpdateStudentStatistics(bool reset)
        {
            var students = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants;

            _studentStats.Clear();
            // Cast<FlowParticipant> throws InvalidCastException on any participant of another
            // type. Each entry is keyed by StudentId and counts that participant's responses by
            // DeviceId.
            foreach(var i in from a in (from p in students.Cast<FlowParticipant>()
                            select new { p, numQuestions = ApplicationContainer.Instance.ResolveConcrete<SessionController>().GetNumResponsesFromCurrentTestByDeviceId(p.FlowDevice.DeviceId) })
                            select new KeyValuePair<string, double>(a.p.Student.StudentId, a.numQuestions))
                _studentStats.Add(i);
            
            RaisePropertyChanged("StudentStats");

            ExecuteScriptFunction("updateStudentsGraph", reset);
        }

        public int CurrentSection
        {
            // Exposes the section as 0 for Test, 1 for Questions and 2 for Participants. Section
            // switches go through ChangeSection.
            get { return (int)_currentSection; }
            set 
            {
                var s = (int)_currentSection;
                SetProperty<int>("CurrentSection", ref s, value);
            }
        }

        public void ClickShowTestResults()
        {
            ChangeSection(Section.Test);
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
        /// Works in two phases: first it disables the outgoing section's child handlers, then it
        /// sets and enables the incoming one. Asking for the section already shown still runs both
        /// phases, so that section's handlers are removed and added again.
        /// </summary>
        private void ChangeSection(Section s)
        {
            switch (_currentSection)
            {
                case Section.Test:
                    break;

                case Section.Questions:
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
                case Section.Test:
                    // The Test section has no child view model, so switching to it recomputes both
                    // graphs directly.
                    UpdateStatistics(true);
                    break;

                case Section.Questions:
                    SessionResultsQuestionsViewModel.ShowResultsByQuestion(ResultsMode.Test);
                    SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.EnableHandlers();
                    
                    break;
                case Section.Participants:
                    SessionResultsParticipantsViewModel.ShowResultsByParticipant();
                    SessionResultsParticipantsViewModel.EnableHandlers();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
            RaisePropertyChanged("CurrentSection");
            // Hides the correction box on every switch, including a switch to the section already
            // shown.
            ExecuteScriptFunction("srmv_hideCorrectBox");
        }

        public string TestResultsTitle
        {
            get { return _testResultsTitle; }
            set { SetProperty<string>("TestResultsTitle", ref _testResultsTitle, value); }
        }

        public string TypeTestLabel
        {
            get { return _typeTestLabel; }
            set { SetProperty<string>("TypeTestLabel", ref _typeTestLabel, value); }
        }

        public string TypeQuestionsLabel
        {
            get { return _typeQuestionsLabel; }
            set { SetProperty<string>("TypeQuestionsLabel", ref _typeQuestionsLabel, value); }
        }

        public string TypeStudentsLabel
        {
            get { return _typeStudentsLabel; }
            set { SetProperty<string>("TypeStudentsLabel", ref _typeStudentsLabel, value); }
        }
        public PopUpContentViewerViewModel PopUpContentViewerViewModel
        {
            get { return _popUpContentViewerViewModel; }
            set { SetProperty<PopUpContentViewerViewModel>("PopUpContentViewerViewModel", ref _popUpContentViewerViewModel, value); }
        }

        public PopUpConstructedViewModel PopUpConstructedViewModel
        {
            get { return _popUpConstructedViewModel; }
            set { SetProperty<PopUpConstructedViewModel>("PopUpConstructedViewModel", ref _popUpConstructedViewModel, value); }
        }

        public bool ShowCorrectTeacherOption
        {
            get { return _showCorrectTeacherOption; }
            set { SetProperty<bool>("ShowCorrectTeacherOption", ref _showCorrectTeacherOption, value); }
        }

        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty<PopUpViewModel>("PopUpViewModel", ref _popUpViewModel, value); }
        }

        public TeacherCommentViewModel TeacherCommentViewModel
        {
            get { return _teacherCommentViewModel; }
            set { SetProperty<TeacherCommentViewModel>("TeacherCommentViewModel", ref _teacherCommentViewModel, value); }
        }



        public void SetCorrectionBoxHeight(string height)
        {
            // Int32.Parse throws FormatException for non-numeric text and ArgumentNullException
            // for null; the same holds for the three setters below.
            _correctionBoxHeight = Int32.Parse(height);
        }

        public void SetWindowHeight(string height)
        {
            _height = Int32.Parse(height);
        }

        public void SetTop(string top)
        {
            _top = Int32.Parse(top);
        }

        public void SetLeft(string left)
        {
            _left = Int32.Parse(left);
        }

        public void PositionTeacherComment()
        {
            // Moves the box to the top when it would run past the window bottom. Example: _top
            // 500, box 200, window 600 gives 700 > 600, so _top becomes 0. The reset stays in _top
            // until SetTop is called again.
            if(_top + _correctionBoxHeight > _height)
            {
                _top = 0;
            }
            ExecuteScriptFunction("srmv_positionCorrectBox", _top, _left, null, null, null, null, null);
        }

        public void SelectQuestion(string number)
        {
            // Int32.Parse runs once per question inside the filter. An empty question list parses
            // nothing; otherwise text that is not a number throws. If several questions share the
            // number, the last one wins. If none match, _currentQuestion keeps its previous value.
            foreach(var q in ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions.Cast<FlowQuestion>().Where(q => q.QuestionNumber == Int32.Parse(number)))
            {
                    _currentQuestion = q;
            }
        }

        public void ClickShowTeacherComment(string deviceId)
        {
            // Each click toggles the box. Values are loaded only on the click that turns it on;
            // the click that turns it off just hides it.
            TeacherCommentViewModel.Selected = !TeacherCommentViewModel.Selected;
            if(TeacherCommentViewModel.Selected)
            {
                if(_currentQuestion == null)
                {
                    _currentQuestion = SessionResultsQuestionsViewModel.SelectedQuestion;
                }
                if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
                {
                    // Constructed is only ever set to true here. Other question types leave
                    // whatever value it already held.
                    TeacherCommentViewModel.Constructed = true;
                }
                // The response for this device is used without a null check, so the device must
                // have answered _currentQuestion.
                FlowResponse r = _currentQuestion.GetResponseByDeviceId(deviceId);
                // The maximum value comes from the question attached to the response itself, not
                // from _currentQuestion.
                TeacherCommentViewModel.QuestionValue = ((FlowQuestion)r.TeachingSessionQuestion).getQuestionDefinition().Value;
                TeacherCommentViewModel.gradeTextNota = r.Value.ToString();
                TeacherCommentViewModel.GradeTeacher = r.TeacherValue.ToString();
                TeacherCommentViewModel.TeacherComment = r.TeacherComment;
                TeacherCommentViewModel.resp = r;
                TeacherCommentViewModel.StudentComment = r.Comment;
                // Once the teacher saves a grade, the question list, the participant list and this
                // view model's own participant grades are refreshed.
                TeacherCommentViewModel.SaveEvaluationCallback = SaveEvaluation;
                TeacherCommentViewModel.Selected = true;
                // For Unsupported questions the box becomes read-only, and both grades show "0",
                // overriding the values just assigned.
                if (_currentQuestion.getQuestionDefinition().QuestionType == QuestionType.Unsupported)
                {
                    TeacherCommentViewModel.ReadOnly = true;
                    TeacherCommentViewModel.GradeTeacher = "0";
                    TeacherCommentViewModel.gradeTextNota = "0";
                }
                else
                {
                    TeacherCommentViewModel.ReadOnly = false;
                }
                // Called last, after every field is assigned, so the box reads one complete set of
                // values.
                TeacherCommentViewModel.RefreshValues();
            }
        }

        /// <summary>
        /// Refreshes the three views that show grades, in order: participants under question
        /// statistics, the participant view reselecting studentId, and then this view model's own
        /// list.
        /// </summary>
        private void SaveEvaluation(string deviceId, string studentId)
        {
            SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.QuestionStatisticsParticipantsViewModel.UpdateParticipants();
            SessionResultsParticipantsViewModel.SelectShowQuestionStatistics(studentId);
            UpdateParticipants();
        }

        private void UpdateParticipants()
        {
            // Built into a new list, so readers already enumerating the old list through
            // Participants keep it.
            _participants = new List<SessionResultsSessionParticipantViewModel>();
            var students = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants;
            // Locks the session's participant collection while reading it. The foreach casts each
            // element to FlowParticipant.
            lock(students)
            {
                foreach (FlowParticipant p in students)
                {
                    var participant = new SessionResultsSessionParticipantViewModel()
                    {
                        StudentId = p.Student.StudentId,
                        FirstName = p.Student.FirstName,
                        LastName = p.Student.LastName,
                        DeviceId = p.FlowDevice.DeviceId,
                        Grade = getParticipantTotalGrade(p).ToString(),
                        TotalGrade = getParticipantTotalGradePercent(p).ToString(),
                        ReadOnly = true
                    };
                    _participants.Add(participant);
                }
            }
            RaisePropertyChanged("Participants");
        }

        private double getParticipantTotalGrade(FlowParticipant p)
        {
            return ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetUserTotalGrade(p);
        }

        private double getParticipantTotalGradePercent(FlowParticipant p)
        {
            return ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetUserTotalGradePercent(p);
        }

        private bool _showAlert;
        private string _textSendToVpads;

        public bool ShowAlert
        {
            get { return _showAlert; }
            set { SetProperty("ShowAlert", ref _showAlert, value); }
        }

        public string TextSendToVpads
        {
            get { return _textSendToVpads; }
            set { SetProperty("TextSendToVpads", ref _textSendToVpads, value); }
        }

        /// <summary>
        /// Sends results to students
        /// </summary>
        public void ClickSendToVpads()
        {
            // The popup is raised before SendingResponsesToVpadMessage is broadcast, so the notice
            // is up before other handlers act on the message.
            SendingResumenOfQuestionToVpad();
            messageRouter.HandleMessage(new SendingResponsesToVpadMessage());
        }

        /// <summary>
        /// To format the message and show the PopupView
        /// </summary>
        public void SendingResumenOfQuestionToVpad()
        {            
            // The popup uses the ERROR message type with text from rm keys. ShowAlert is raised
            // alongside Show.
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;                                
            PopUpViewModel.ContentMessage = rm.GetString("trvm_sending_to_devices");  
            PopUpViewModel.HeaderText = rm.GetString("trvm_sending_to_devices_title");
            PopUpViewModel.Show = true;
            ShowAlert = true;           
        }

        #region Potential problem
        /// <summary>
        /// Brings the selected question from vpad or htmlproxy
        /// </summary>
        public void BackgroundImageSelectedQuestionLoaded()
        {
            // Hands control back to the questions view model so it can carry on with the question
            // it has selected.
            _sessionResultsQuestionsViewModel.ContinueWithSelectedQuestion();
        }
        #endregion

        public void GoToSelectedQuestionDetail(string questionNumber)
        {
            // Switches section first, so the question-statistics handlers are enabled before the
            // question is chosen by number.
            this.ClickShowSessionResultsByQuestion();
            this.SessionResultsQuestionsViewModel.GetSelectedQuestionById(questionNumber);
        }

        public void GoToSelectedParticipantDetail(string studentId)
        {
            // Switches section first, so participant handlers are enabled before the student is
            // selected.
            this.ClickShowSessionResultsByParticipant();
            this.SessionResultsParticipantsViewModel.SelectShowQuestionStatistics(studentId);
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization();
        }

        public sealed override void ChangeStringsLocalization(bool silentChange = false)
        {
            this.TestResultsTitle = rm.GetString("trvm_l_test_results");
            this.TypeTestLabel = rm.GetString("trvm_l_test");
            this.TypeQuestionsLabel = rm.GetString("trvm_l_questions");
            this.TypeStudentsLabel = rm.GetString("trvm_l_students");
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            // The string is a class list: touch mode adds "touchMode" after "headerAll".
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public void StartTextDragOperation()
        {
            string dragText = string.Empty;
            // Each section supplies its own text. Since no default branch assigns it, an undefined
            // section value drags an empty string.
            switch (_currentSection)
            {
                case Section.Test:
                    dragText = this.GetDragText();
                    break;
                case Section.Questions:
                    dragText = this.SessionResultsQuestionsViewModel.QuestionStatisticsViewModel.GetDragText();
                    break;
                case Section.Participants:
                    dragText = this.SessionResultsParticipantsViewModel.GetDragText();
                    break;
            }

            var host = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>();
            host.BeginDrag(dragText);
        }

        public string GetDragText()
        {
            // Builds a questions block and then a students block. In each line the percentage is
            // that count's share of the block total, with one decimal in invariant culture.
            // Example: question counts 3 and 1 give a total of 4, so the first line reads "1: 3
            // (75.0%)", with two spaces because " " and " (" are both appended. A block total of 0
            // appends "0%" instead.
            string text = String.Empty;

            // Total number of questions in test. IMPORTANT normally they call the response as questions
            int questions = this.QuestionStats.Sum((KeyValuePair<string, double> stat) => (int)stat.Value);
            // Total number of participants in test.
            int participants = this.StudentStats.Sum((KeyValuePair<string, double> stat) => (int)stat.Value);

            text += this.TypeQuestionsLabel + ":\n";


            // Total number of responses received per question
            
            foreach (KeyValuePair<string, double> stat in this.QuestionStats)
            {   
                text += stat.Key + ": ";               
                // The count itself is formatted with double.ToString in the current culture; only
                // the percentage uses invariant culture.
                text += stat.Value + " ";
                text += questions == 0 ? "0%\n" : " (" + ((100*stat.Value)/questions).ToString("0.0", CultureInfo.InvariantCulture) + "%)\n";
            }

            

            text += this.TypeStudentsLabel + "\n";

            // Total number of responses received per student
            
            foreach (KeyValuePair<string, double> stat in this.StudentStats)
            {
                text += stat.Key + ": ";
                text += stat.Value + " ";
                text += participants == 0 ? "0%\n" : " (" + ((100*stat.Value) / participants).ToString("0.0", CultureInfo.InvariantCulture) + "%)\n";
            }

            return text;
        }

        public void StartGraphDragOperation(string boundaries)
        {
            // The Questions and Participants sections need a selection, or no drag starts. The
            // Test section has no such check.
            switch (_currentSection)
            {
                case Section.Questions:
                    if (this.SessionResultsQuestionsViewModel.SelectedQuestion == null)
                        return;
                    break;
                case Section.Participants:
                    if (this.SessionResultsParticipantsViewModel.CurrentParticipant == null)
                        return;
                    break;
            }

            if (boundaries == null)
                return;

            // Expects "x1,y1,x2,y2". Int32.Parse accepts surrounding whitespace, so "10, 20, 300,
            // 200" parses as well.
            string[] values = boundaries.Split(',');

            if (values.Length != 4)
            {
                log.Debug("StartGraphDragOperation: " + boundaries + "-> wrong values");
                return;
            }

            int x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            // Any element that fails to parse aborts the whole drag after a debug log line. The
            // zero defaults are never used.
            try
            {
                x1 = Int32.Parse(values[0]);
                y1 = Int32.Parse(values[1]);
                x2 = Int32.Parse(values[2]);
                y2 = Int32.Parse(values[3]);
            }
            catch (Exception)
            {

                log.Debug("StartGraphDragOperation: " + boundaries + "-> wrong values");
                return;
            }
            log.Debug("StartGraphDragOperation: " + boundaries + "-> " + x1 + ", " + y1 + ", " + x2 + ", " + y2);

            var host = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>();
            // The four parsed values are passed to Rectangle in the order received.
            host.BeginDrag(new System.Drawing.Rectangle(x1, y1, x2, y2));
        }

        public override void Close()
        {
            // Routed through messageRouter, so closing passes through
            // HandleEventWindowsTestResultsMessage and DisableHandlers.
            messageRouter.HandleMessage(new EventWindowsTestResultsMessage { Event = EventWindows.Close });
        }
        public void ClickShowQuestionPreview()
        {
            // SelectedQuestion is dereferenced without a null check, so a question must be
            // selected first.
            PopUpContentViewerViewModel.ContentViewModel.SetValues(SessionResultsQuestionsViewModel.SelectedQuestion.getQuestionDefinition());
            this.PopUpContentViewerViewModel.Show = true;
        }

        public void ClickShowConstructedViewer(string studentId)
        {
            // Reads _currentQuestion, which SelectQuestion or the teacher box must have set
            // earlier.
            var q = _currentQuestion;
            FlowResponse r = q.GetResponseByStudentId(studentId);
            // Does nothing if the student gave no response, and in that case the stored ids are
            // not overwritten.
            if (r.Response == null)
            {
                return;
            }
            this._constructedStudentId = studentId;
            this._constructedQuestiontId = q.QuestionNumber.ToString();
            var fileName = string.Empty;
            // Image URLs are downloaded to a temporary file. Any other content is treated as a
            // local file name, converted to base64 and written back out as a temporary file.
            if (q.getQuestionDefinition().QuestionExtContentType == FlowDomain.FlowContentType.ImageURL)
            {
                fileName = BaseImageUtils.UrlRemoteImageToTempImageFile(q.getQuestionDefinition().QuestionExtContent, null);
            }
            else
            {
                fileName = BaseImageUtils.Base64ToTempImageFile(BaseImageUtils.FilenameToBase64(q.getQuestionDefinition().QuestionExtContent, false), null, false);
            }
            // JavaScriptStringEncode escapes the path for the script call, for example doubling
            // every backslash in a Windows path.
            ExecuteScriptFunction("pucv_loadImage", HttpUtility.JavaScriptStringEncode(fileName), _constructedQuestiontId, _constructedStudentId);
        }

        /// <summary>
        /// Second step of the viewer, run after pucv_loadImage finishes. It initialises the page
        /// with the stored student's name, the question content, the student's comment and the
        /// grade, then draws the shapes stored in the response.
        /// </summary>
        public void BackgroundImageLoaded()
        {

            FlowQuestion q = _currentQuestion;
                FlowResponse r = q.GetResponseByStudentId(_constructedStudentId);
                if (r.Response == null)
                {
                    return;
                } 
                ExecuteScriptFunction("pucv_init", _constructedStudentId, r.TeachingSessionStudent.Student.FirstName + " " + r.TeachingSessionStudent.Student.LastName, q.getQuestionDefinition().QuestionExtContent, false, q.GetResponseByStudentId(_constructedStudentId).Comment, false, q.GetResponseByStudentId(_constructedStudentId).Value);

            this.PopUpConstructedViewModel.Show = true;
            // Removes pairs of spaces: four spaces in a row vanish, and three leave one.
            string response = r.Response.Replace("  ", String.Empty);
            string shapes = "<shapes>";
            // A response of 8 characters or fewer returns here, so pucv_completeResize is not
            // called.
            if (response.Length <= shapes.Length)
            {
                return;
            }
            // Takes the first 9 characters and checks them for "<shapes>".
            // "<shapes><line/></shapes>" yields "<shapes><", which passes. A response that is not
            // a shapes document skips drawing but still resizes.
            string xmlAux = response.Substring(0, shapes.Length + 1);
            if (xmlAux.Contains(shapes))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the response are not
                // fetched. LoadXml still throws XmlException on malformed XML.
                doc.XmlResolver = null;
                doc.LoadXml(response);
                XmlNodeList nodes = doc.SelectNodes("/shapes/*");
                if (nodes != null)
                {
                    foreach (XmlNode shape in nodes)
                    {
                        // Json.NET turns each shape element into JSON with attributes prefixed by
                        // @, so <line x="1"/> becomes {"line":{"@x":"1"}}.
                        ExecuteScriptFunction("pucv_drawShape", Newtonsoft.Json.JsonConvert.SerializeXmlNode(shape));
                    }
                }
            }

            ExecuteScriptFunction("pucv_completeResize");
        }




        public void Restore()
        {
            // Toggles the flag and then broadcasts it. This class's own handler ignores Maximice,
            // so only other listeners act on the message.
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsTestResultsMessage() { Maximize = Maximize, Event = EventWindows.Maximice });
        }

        public void SetPin()
        {
            // Same pattern as Restore: toggle the flag, then broadcast it with the Pin event,
            // which this class's handler ignores.
            PinEnable = !PinEnable;
            messageRouter.HandleMessage(new EventWindowsTestResultsMessage { Pin = PinEnable, Event = EventWindows.Pin });
        }
        #endregion Methods
    }
}
