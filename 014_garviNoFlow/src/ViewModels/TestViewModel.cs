/*
 * Runs the teacher's test-launch screen for a loaded test. It turns the test's question
 * definitions into selectable rows and previews them. It lets the teacher adjust each question's
 * time, then starts either one question at a time (participative mode) or the selected subset as a
 * single timed test. It exchanges messages through messageRouter. A few handlers are registered in
 * the constructor; the rest are added on the window's Open event and removed on Close, with
 * Visible preventing double registration. Countdown ticks, end-of-question and end-of-test
 * messages drive the shared PopUpViewModel/ShowAlert pair and the progress bars.
 * HandleTestReadyMessage must run before the selection, timing and start methods, because they
 * index _currentTest.QuestionDefinitions.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using FlowDomain;
using garviNo.Flow.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;
using garviNo.Utility;
using garviNo.Cornerstone.Domain.Entities;
using DomainQuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType;

#endregion

namespace garviNo.Flow.ViewModels
{
    public class TestViewModel : FlowViewModel
    {
        #region properties

        /// <summary>
        /// Backs IsMainBlock. HandleOperationIsProcessMessage copies
        /// FlowBaseConfig.OperationInProcess into it, and HandleModalWindowsIsShowing sets it from
        /// the modal flag only while no operation is in progress.
        /// </summary>
        private bool _IsMainBlock;
        private string _vpadSessionLabel;
        private string _disabledQuestionText;
        private string _sessionId;
        private string _dmChannelLabel;
        private string _channel;
        private string _numParticipantsLabel;
        /// <summary>
        /// RefreshNumParticipants updates this field, but the NumParticipants getter reads the
        /// SessionController count directly. The field is therefore not what the view displays.
        /// </summary>
        private int _numParticipants;
        private bool _IfNoDevice;
        private string _authorLabel;
        private string _authorText;
        private string _testTitleLabel;
        private string _testTitle;
        private string _testMaxTimeLabel;
        private string _testMaxTime;
        private string _textAllowChange;
        /// <summary>
        /// Starts true. ClickStartButton hides the allow-change option when several questions
        /// launch as one test, and EndVoting shows it again after that test ends.
        /// </summary>
        private bool _showAllowChange = true;
        private string _questionStatisticsButton;
        private string _endVotingButton;
        private string _responseGridButton;
        private string _questionsProgressLabel;
        /// <summary>
        /// Starts true until HandleTestReadyMessage clears it. While it is true, BackToMain returns
        /// without leaving the screen. StartOneQuestion and StartSelectedQuestions set it, and
        /// EndVoting clears it.
        /// </summary>
        private bool _voting = true;
        /// <summary>
        /// Each bar keeps a string and an int in step; after a reset they are "0%" and 0. The
        /// Calculate methods build the string as the integer percentage followed by
        /// Constants.PERCENT_SYMBOL.
        /// </summary>
        private string _percentQuestionsBar = "0%";
        private int _percentQuestions;
        private string _studentsProgressLabel;
        private string _percentStudentsBar = "0%";
        private int _percentStudents;
        private string _timeLeftLabel;
        private string _timeLeft;
        private bool _Maximize;
        private bool _PinEnable;
        private string _ListenTeacherTooltip;
        private string _TouchModeTooltip;
        private string _NotificationsTooltip;
        private bool _blockSession;
        private bool _shuffleQuestions;
        private bool _changeAnswer;
        private bool _participative;
        private string _participativeInfo;
        private bool _nextButton;
        private string _selectAllText;
        private string _participativeLabel;
        private string _shuffleQuestionsLabel;
        private string _enableDifferentTestTypesLabel;
        private string _testModelNumberLabel;
        private string _startButton;
        private string _nextQuestionButton;
        private string _openUsersManagementLabel;
        private string _openSessionManagementLabel;
        private string _backToMainText;
        private string _questionOptionsLabel;
        private string _questionTypeLabel;
        private string _questionType;
        private string _questionNumChoicesLabel;
        private string _questionNumChoices;
        private string _questionValueLabel;
        private string _questionValue;
        private string _questionTimeLabel;
        private string _questionTime;
        private bool _AreRiseHandNotifications;
        private string _numOfRiseHand;
        /// <summary>
        /// Holds one row per definition of _currentTest, in the same order. A row's QuestionNumber
        /// is its 1-based position, so QuestionNumber - 1 indexes _currentTest.QuestionDefinitions
        /// throughout the class. UpdateQuestionList replaces the whole list rather than editing it.
        /// </summary>
        private List<TestQuestionViewModel> _questions = new List<TestQuestionViewModel>();
        private List<TestQuestionViewModel> _selectedQuestions=new List<TestQuestionViewModel>();
        /// <summary>
        /// Mirrors whether every enabled row is selected. Starts true because UpdateQuestionList
        /// creates rows selected, and only capability checks unselect them.
        /// </summary>
        private bool _allQuestionsSelected=true;
        /// <summary>
        /// Status snapshot taken by UpdateProgress, so that CalculateStudentProgress branches on
        /// the same status that caused it to be called.
        /// </summary>
        private FlowSessionStatus _currentStatus;
        private bool _questionLaunched;
        private bool _testLaunched;
        private bool _canLaunchQuestion;
        /// <summary>
        /// Starts true, and is set back to true wherever EndVoting, BackToQuestion and
        /// GoToNextParticipativeQuestion clear IsPaused.
        /// </summary>
        private bool _pausedNot=true; 
        /// <summary>
        /// Session captured when a test arrives. UpdateQuestionList numbers new rows after this
        /// session's existing questions, and CalculateStudentProgress reads its participant and
        /// response counts.
        /// </summary>
        private FlowSession _currentSession;
        /// <summary>
        /// The FlowQuestion built by the latest StartOneQuestion. ClickNextQuestion and
        /// single-question progress read its definition, so a question must have been started
        /// before they run.
        /// </summary>
        private FlowQuestion _currentQuestion;
        /// <summary>
        /// The full test from the last TestReadyMessage. BackToMain sets it to null; after that,
        /// methods that index its definitions or read its models need another test to arrive first.
        /// </summary>
        private FlowTestDefinition _currentTest;
        /// <summary>
        /// Channel text last built from a DmSessionInfoMessage. ChangeStringsLocalization puts the
        /// no-channel text into Channel only while this is null or empty.
        /// </summary>
        private String actualChannel ;
        /// <summary>
        /// Definitions still to be asked in participative mode, in row order. ClickStartButton
        /// fills it and StartParticipativeQuestion starts and removes the head. The countdown
        /// handler checks its count to choose between moving on and ending.
        /// </summary>
        public List<FlowQuestionDefinition> ParticipativeQuestions = new List<FlowQuestionDefinition>();
        /// <summary>
        /// EndVoting sets this to the Participative flag, and HandleQuestionEndProcessMessage reads
        /// it. When true, the end came from EndVoting in participative mode, so the next queued
        /// question is not started; any other question end starts it.
        /// </summary>
        private bool NoLauchNextQuestion=false;
        /// <summary>
        /// Subset test built by StartSelectedQuestions. Its TestId, a new Guid on each launch, is
        /// the key for counting finished participants, questions and responses while that test
        /// runs.
        /// </summary>
        private FlowTestDefinition _tmpTest=new FlowTestDefinition();

        /// <summary>
        /// This class never removes these handlers, unlike the set EnableHandlers adds on Open.
        /// Because the window-event handler is among them, Open and Close reach this object even
        /// while the screen is hidden.
        /// </summary>
        public TestViewModel()
        {
            messageRouter.AddHandler<TestReadyMessage>(HandleTestReadyMessage);
            messageRouter.AddHandler<EventWindowsTestMessage>(HandleEventWindowsTestMessage);
            messageRouter.AddHandler<SetCapabilitiesRestrictionsByDeviceMessage>(HandleSetCapabilitiesRestrictionsByDeviceMessage);
            messageRouter.AddHandler<DmSessionInfoMessage>(HandleDmSessionInfoMessage);
            messageRouter.AddHandler<IsOperationInProcessMessage>(HandleOperationIsProcessMessage);
            messageRouter.AddHandler<ModalWindowsIsShowingMessage>(HandleModalWindowsIsShowing);
            // An empty row stands in until HandleTestReadyMessage calls SelectQuestion on the
            // first real row.
            SelectedQuestion = new TestQuestionViewModel();
            OptionsViewModel = new OptionsViewModel
            {
                OpenLmsDisabled = true,
                TagEditorDisabled = true,
                LoadHomeworkDisabled = true
            };

            ContentViewModel = new ContentViewModel();
            PopUpViewModel = new PopUpViewModel();
            IsTouchModeHeader = "headerAll testBt";

        }


        #region View Properties

        public bool IsMainBlock
        {
            get { return _IsMainBlock; }
            set
            {
                SetProperty(ref _IsMainBlock, value);
            }
        }

        public string VpadSessionLabel
        {
            get { return _vpadSessionLabel; }
            set { SetProperty(ref _vpadSessionLabel, value); }
        }

        public string DisabledQuestionText
        {
            get { return _disabledQuestionText; }
            set { SetProperty(ref _disabledQuestionText, value); }
        }

        public string SessionId
        {
            get { return _sessionId; }
            set { SetProperty(ref _sessionId, value); }
        }

        public string DmChannelLabel
        {
            get { return _dmChannelLabel; }
            set { SetProperty(ref _dmChannelLabel, value); }
        }

        public string Channel
        {
            get { return _channel; }
            set { SetProperty(ref _channel, value); }
        }

        public string NumParticipantsLabel
        {
            get { return _numParticipantsLabel; }
            set { SetProperty(ref _numParticipantsLabel, value); }
        }

        /// <summary>
        /// The getter asks SessionController for the live participant count on every read, so
        /// raising "NumParticipants" is enough to refresh the view.
        /// </summary>
        public string NumParticipants
        {
            get { return ApplicationContainer.Instance.ResolveConcrete<SessionController>().NumberOfParticipants.ToString(); }
            set
            {
                // The field is copied into a local first, so SetProperty changes only that local.
                // Neither _numParticipants nor the getter's result changes through this setter.
                string numParticipants = _numParticipants.ToString();
                SetProperty(ref numParticipants, value);
            }
        }

        public bool IfNoDevice
        {
            get { return _IfNoDevice; }
            set
            {
                SetProperty(ref _IfNoDevice, value);
            }
        }

        public string AuthorLabel
        {
            get { return _authorLabel; }
            set { SetProperty(ref _authorLabel, value); }
        }

        public string AuthorText
        {
            get { return _authorText; }
            set { SetProperty(ref _authorText, value); }
        }

        public string TestTitleLabel
        {
            get { return _testTitleLabel; }
            set { SetProperty(ref _testTitleLabel, value); }
        }

        public string TestTitle
        {
            get { return _testTitle; }
            set { SetProperty(ref _testTitle, value); }
        }

        public string TestMaxTimeLabel
        {
            get { return _testMaxTimeLabel; }
            set { SetProperty(ref _testMaxTimeLabel, value); }
        }

        public string TestMaxTime
        {
            get { return _testMaxTime; }
            set { SetProperty(ref _testMaxTime, value); }
        }

        public string TextAllowChange
        {
            get { return _textAllowChange; }
            set { SetProperty(ref _textAllowChange, value); }
        }

        public bool ShowAllowChange
        {
            get { return _showAllowChange; }
            set { SetProperty(ref _showAllowChange, value); }
        }

        public bool Voting
        {
            get { return _voting; }
            set { SetProperty(ref _voting, value); }
        }

        public string QuestionStatisticsButton
        {
            get { return _questionStatisticsButton; }
            set { SetProperty(ref _questionStatisticsButton, value); }
        }
        public string EndVotingButton
        {
            get { return _endVotingButton; }
            set { SetProperty(ref _endVotingButton, value); }
        }

        public string ResponseGridButton
        {
            get { return _responseGridButton; }
            set { SetProperty(ref _responseGridButton, value); }
        }

        public string QuestionsProgressLabel
        {
            get { return _questionsProgressLabel; }
            set { SetProperty(ref _questionsProgressLabel, value); }
        }

        public string PercentQuestionsBar
        {
            get { return _percentQuestionsBar; }
            set { SetProperty(ref _percentQuestionsBar, value); }
        }

        public int PercentQuestions
        {
            get { return _percentQuestions; }
            set { SetProperty(ref _percentQuestions, value); }
        }

        public string StudentsProgressLabel
        {
            get { return _studentsProgressLabel; }
            set { SetProperty(ref _studentsProgressLabel, value); }
        }

        public string PercentStudentsBar
        {
            get { return _percentStudentsBar; }
            set { SetProperty(ref _percentStudentsBar, value); }
        }

        public int PercentStudents
        {
            get { return _percentStudents; }
            set { SetProperty(ref _percentStudents, value); }
        }

        public string TimeLeftLabel
        {
            get { return _timeLeftLabel; }
            set { SetProperty(ref _timeLeftLabel, value); }
        }

        public string TimeLeft
        {
            get { return _timeLeft; }
            set { SetProperty(ref _timeLeft, value); }
        }

        public bool Maximize
        {
            get { return _Maximize; }
            set { SetProperty(ref _Maximize, value); }
        }

        public bool PinEnable
        {
            get { return _PinEnable; }
            set { SetProperty(ref _PinEnable, value); }
        }

        public string ListenTeacherTooltip
        {
            get { return _ListenTeacherTooltip; }
            set { SetProperty(ref _ListenTeacherTooltip, value); }
        }

        public string TouchModeTooltip
        {
            get { return _TouchModeTooltip; }
            set { SetProperty(ref _TouchModeTooltip, value); }
        }

        public string NotificationsTooltip
        {
            get { return _NotificationsTooltip; }
            set { SetProperty(ref _NotificationsTooltip, value); }
        }

        /// <summary>
        /// Each enumeration walks whichever list _questions refers to when it starts. Because
        /// UpdateQuestionList swaps in a new list, an enumeration already in progress keeps reading
        /// the old rows.
        /// </summary>
        public IEnumerable<TestQuestionViewModel> Questions
        {
            get
            {
                lock(Questions)
                    foreach (TestQuestionViewModel q in _questions)
                        yield return q;
            }
        }

        public bool BlockSession
        {
            get { return _blockSession; }
            set { SetProperty(ref _blockSession, value); }
        }

        public bool ShuffleQuestions
        {
            get { return _shuffleQuestions; }
            set
            {
                // Writes the negation of the old value to the test before storing the new one. For
                // a toggle from false to true, both end up true. This requires _currentTest to be
                // set; HandleTestReadyMessage writes _shuffleQuestions directly and so bypasses
                // this setter.
                _currentTest.ShuffleQuestions = !_shuffleQuestions;
                SetProperty(ref _shuffleQuestions, value);
            }
        }

        /// <summary>
        /// After storing the flag, pushes it to DomainConfig, to the running question's definition
        /// and to the devices through vPadManager. EndVoting and ClickStartButton assign it from
        /// DomainConfig, which reruns this push.
        /// </summary>
        public bool ChangeAnswer
        {
            get { return _changeAnswer; }
            set {
                SetProperty(ref _changeAnswer, value);
                // Outside participative mode, the change reaches the domain, the running question
                // and the devices only while the session status is Voting. In participative mode
                // it is pushed unconditionally, so SessionController must have a current question.
                if (!Participative)
                {
                    if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status==FlowSessionStatus.Voting)
                    {
                        FlowDomain.DomainConfig.AllowChangeAnswer = ChangeAnswer;
                        ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.getQuestionDefinition().AllowChangeAnswer = ChangeAnswer;
                        ApplicationContainer.Instance.ResolveConcrete<SessionController>().vPadManager.sendMultipleChancesChanged(ChangeAnswer);
                    }                
                }
                else
                {
                    FlowDomain.DomainConfig.AllowChangeAnswer = ChangeAnswer;
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.getQuestionDefinition().AllowChangeAnswer = ChangeAnswer;
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().vPadManager.sendMultipleChancesChanged(ChangeAnswer);
                }
                
                

        }
        }

        public bool Participative
        {
            get { return _participative; }
            set { SetProperty(ref _participative, value); }
        }

        public string ParticipativeInfo
        {
            get { return _participativeInfo; }
            set { SetProperty(ref _participativeInfo, value); }
        }

        public bool NextButton
        {
            get { return _nextButton; }
            set {
                SetProperty(ref _nextButton, value); }
        }

        public string SelectAllText
        {
            get { return _selectAllText; }
            set { SetProperty(ref _selectAllText, value); }
        }

        public string ParticipativeLabel
        {
            get { return _participativeLabel; }
            set { SetProperty(ref _participativeLabel, value); }
        }

        public string ShuffleQuestionsLabel
        {
            get { return _shuffleQuestionsLabel; }
            set { SetProperty(ref _shuffleQuestionsLabel, value); }
        }

        public string EnableDifferentTestTypesLabel
        {
            get { return _enableDifferentTestTypesLabel; }
            set { SetProperty(ref _enableDifferentTestTypesLabel, value); }
        }

        public string TestModelNumberLabel
        {
            get { return _testModelNumberLabel; }
            set { SetProperty(ref _testModelNumberLabel, value); }
        }

        public string StartButton
        {
            get { return _startButton; }
            set { SetProperty(ref _startButton, value); }
        }

        public string NextQuestionButton
        {
            get { return _nextQuestionButton; }
            set { SetProperty(ref _nextQuestionButton, value); }
        }

        public string OpenUsersManagementLabel
        {
            get { return _openUsersManagementLabel; }
            set { SetProperty(ref _openUsersManagementLabel, value); }
        }

        public string OpenSessionManagementLabel
        {
            get { return _openSessionManagementLabel; }
            set { SetProperty(ref _openSessionManagementLabel, value); }
        }

        public string BackToMainText
        {
            get { return _backToMainText; }
            set { SetProperty(ref _backToMainText, value); }
        }

        public string QuestionOptionsLabel
        {
            get { return _questionOptionsLabel; }
            set { SetProperty(ref _questionOptionsLabel, value); }
        }

        public string QuestionTypeLabel
        {
            get { return _questionTypeLabel; }
            set { SetProperty(ref _questionTypeLabel, value); }
        }

        public string QuestionType
        {
            get { return _questionType; }
            set { SetProperty(ref _questionType, value); }
        }

        public string QuestionNumChoicesLabel
        {
            get { return _questionNumChoicesLabel; }
            set { SetProperty(ref _questionNumChoicesLabel, value); }
        }

        public string QuestionNumChoices
        {
            get { return _questionNumChoices; }
            set { SetProperty(ref _questionNumChoices, value); }
        }

        public string QuestionValueLabel
        {
            get { return _questionValueLabel; }
            set { SetProperty(ref _questionValueLabel, value); }
        }

        public string QuestionValue
        {
            get { return _questionValue; }
            set { SetProperty(ref _questionValue, value); }
        }

        public string QuestionTimeLabel
        {
            get { return _questionTimeLabel; }
            set { SetProperty(ref _questionTimeLabel, value); }
        }

        public string QuestionTime
        {
            get { return _questionTime; }
            set { SetProperty(ref _questionTime, value); }
        }

        public bool AreRiseHandNotifications
        {
            get { return _AreRiseHandNotifications; }
            set { SetProperty(ref _AreRiseHandNotifications, value); }
        }

        public string numOfRiseHand
        {
            get { return _numOfRiseHand; }
            set { SetProperty(ref _numOfRiseHand, value); }
        }

        #endregion

        public IEnumerable<KeyValuePair<string, int>> QuestionTimes
        {
            get { return EnumerationUtils.QuestionTimes; }
        }

        /// <summary>
        /// Sets the selected question's time from a picker value and refreshes the selected row in
        /// the view.
        /// </summary>
        public void SetQuestionTime(string selectedQuestionTime)
        {
            SetMaxTimeStr(new TimeSpan(0, 0, (int)EnumerationUtils.takeTime(Convert.ToDouble(selectedQuestionTime))));
            RaisePropertyChanged("SelectedQuestion");
        }

        public IEnumerable<TestQuestionViewModel> SelectedQuestions
        {
            get
            {
                lock (SelectedQuestions)
                    foreach (TestQuestionViewModel q in _selectedQuestions )
                        yield return q;
            }
        }

        /// <summary>
        /// Setting this pushes the value to every enabled row through _selectAllQuestions.
        /// UpdateAllSelected and CheckSelected write the field directly so that recomputing the
        /// check box does not change row selections.
        /// </summary>
        public bool AllQuestionsSelected
        {
            get { return _allQuestionsSelected; }
            set
            {
                SetProperty(ref _allQuestionsSelected, value);
                _selectAllQuestions();
            }
        }

       
        public bool QuestionLaunched
        {
            get { return _questionLaunched; }
            set { SetProperty(ref _questionLaunched, value); }
        }


        public bool TestLaunched
        {
            get { return _testLaunched; }
            set { SetProperty(ref _testLaunched, value); }
        }

    
        public bool CanLaunchQuestion
        {
            get { return _canLaunchQuestion; }
            set { SetProperty(ref _canLaunchQuestion, value); }
        }

        /// <summary>
        /// Open registers the runtime handlers and then pulls current values; Close unregisters
        /// them.
        /// </summary>
        public void HandleEventWindowsTestMessage(EventWindowsTestMessage msg)
        {
            switch (msg.Event)
            {
                case EventWindows.Open:
                    EnableHandlers();
                    InitValues();
                    break;
                // Other event values, such as the Maximice and Pin events sent by Restore and
                // SetPin, fall through and are ignored by this handler.
                case EventWindows.Close:
                    DisableHandlers();
                    break;
            }
        }

        /// <summary>
        /// Pulls the participant count, vPad session id, DM channel and raise-hand count from
        /// shared state. The messages that keep these current are handled only while the window is
        /// open.
        /// </summary>
        private void InitValues()
        {
            RefreshNumParticipants();
            RefreshSessionInfo();
            RiseHand();
        }

        /// <summary>
        /// Visible acts as the registration guard. A second Open while already visible returns
        /// before anything is added, so no handler is registered twice.
        /// </summary>
        private void EnableHandlers()
        {
            if (Visible) return;

            messageRouter.AddHandler<VpadSessionInfoMessage>(HandleVpadSessionInfoMessage);
            messageRouter.AddHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.AddHandler<QuestionStatsUpdateMessage>(HandleQuestionStatsUpdateMessage);
            messageRouter.AddHandler<ShowSendingToDevicesMessage>(HandleShowSendingToDevicesMessage);
            messageRouter.AddHandler<HideSendingToDevicesMessage>(HandleHideSendingToDevicesMessage);
            // GotoPageWindowsSendingMessage gets two handlers: HandleGotoPageWindowsSendingMessage
            // acts only on Survey sources, and HanldleGotoPageWindowsSendingMessage acts on all
            // other sources.
            messageRouter.AddHandler<GotoPageWindowsSendingMessage>(HandleGotoPageWindowsSendingMessage);
            messageRouter.AddHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.AddHandler<QuestionStatisticsUpdatedMessage>(HandleQuestionStatisticsUpdatedMessage);
            messageRouter.AddHandler<QuestionStartMessage>(HandleQuestionStartMessage);
            messageRouter.AddHandler<CurrentLicenseChangedMessage>(HandleCurrentLicenseChangedMessage);
            messageRouter.AddHandler<RiseHandMessage>(HandleRiseHandMessage);
            messageRouter.AddHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            messageRouter.AddHandler<EndTestProcessMessage>(HandleEndTestProcessMessage);
            messageRouter.AddHandler<OpenClosePopPupSpinnerLoadingTestMessage>(HandleOpenClosePopPupSpinnerLoadingTestMessage);
            messageRouter.AddHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            messageRouter.AddHandler<GotoPageWindowsSendingMessage>(HanldleGotoPageWindowsSendingMessage);
            messageRouter.AddHandler<BacktoQuestionLaunchPage>(HanldleBacktoQuestionLaunchPage);
            Visible = true;
        }

        /// <summary>
        /// Removes the same set EnableHandlers added and clears Visible, so the next Open registers
        /// them again.
        /// </summary>
        private void DisableHandlers()
        {
            messageRouter.RemoveHandler<VpadSessionInfoMessage>(HandleVpadSessionInfoMessage);
            messageRouter.RemoveHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.RemoveHandler<QuestionStatsUpdateMessage>(HandleQuestionStatsUpdateMessage);
            messageRouter.RemoveHandler<ShowSendingToDevicesMessage>(HandleShowSendingToDevicesMessage);
            messageRouter.RemoveHandler<HideSendingToDevicesMessage>(HandleHideSendingToDevicesMessage);
            messageRouter.RemoveHandler<GotoPageWindowsSendingMessage>(HandleGotoPageWindowsSendingMessage);
            messageRouter.RemoveHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.RemoveHandler<QuestionStatisticsUpdatedMessage>(HandleQuestionStatisticsUpdatedMessage);
            messageRouter.RemoveHandler<QuestionStartMessage>(HandleQuestionStartMessage);
            messageRouter.RemoveHandler<CurrentLicenseChangedMessage>(HandleCurrentLicenseChangedMessage);
            messageRouter.RemoveHandler<RiseHandMessage>(HandleRiseHandMessage);
            messageRouter.RemoveHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            messageRouter.RemoveHandler<EndTestProcessMessage>(HandleEndTestProcessMessage);
            messageRouter.RemoveHandler<OpenClosePopPupSpinnerLoadingTestMessage>(HandleOpenClosePopPupSpinnerLoadingTestMessage);
            messageRouter.RemoveHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            messageRouter.RemoveHandler<GotoPageWindowsSendingMessage>(HanldleGotoPageWindowsSendingMessage);
            messageRouter.RemoveHandler<BacktoQuestionLaunchPage>(HanldleBacktoQuestionLaunchPage);
            Visible = false;
        }
      
        /// <summary>
        /// Shows the sending popup for every non-Survey source.
        /// </summary>
        public void HanldleGotoPageWindowsSendingMessage(GotoPageWindowsSendingMessage msg)
        {
            if (msg.source == FlowQuestionSource.Survey)
                return;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.SENDTOVPADQUESTION;
            // While devices are being detected, the channel line shows the searching text. The
            // field is written and the change raised by hand, and actualChannel keeps its earlier
            // value.
            if (msg.detectDevices)
            {
                _channel = rm.GetString("mainvm_dm_find_channel");
                RaisePropertyChanged("Channel");
            }

            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Hides the popup and alert when the flow returns to the question launch page.
        /// </summary>
        public void HanldleBacktoQuestionLaunchPage(BacktoQuestionLaunchPage msg)
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;  
        }
        

        /// <summary>
        /// Set by AskForQuestionParticipativeConfirmation. While it is true,
        /// HandleQuestionStatsUpdateMessage ignores countdown ticks, and ClickEndVotingButton ends
        /// voting without asking again.
        /// </summary>
        private bool _isPaused;
        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                SetProperty(ref _isPaused, value);
            }
        }

        public bool PausedNot
        {
            get { return _pausedNot; }
            set { SetProperty(ref _pausedNot, value); }
        }

        private string _counttime;       
       
        /// <summary>
        /// Countdown text shown to the teacher. FormatCount fills it from each tick,
        /// StartOneQuestion and StartSelectedQuestions seed it with the full time, and question or
        /// test ends clear it.
        /// </summary>
        public string _timeQuestion;
        public string TimeQuestion
        {
            get { return _timeQuestion;  }
            set
            {
                SetProperty(ref _timeQuestion, value);
            }
        }

        private TimeSpan _questiontime;
        /// <summary>
        /// Each tick carries the remaining time in launchTime. The tick is displayed, and at zero
        /// the handler decides how the question or test ends. While paused, ticks are dropped
        /// entirely, including the display.
        /// </summary>
        public void HandleQuestionStatsUpdateMessage(QuestionStatsUpdateMessage msg)
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            if(!_isPaused)
            {
                _questiontime = msg.launchTime;
                FormatCount();
                // Only an exact zero triggers the end logic; a negative remaining time is only
                // displayed, with a leading minus sign.
                if (_questiontime.TotalSeconds == 0)
                {
                    // In test mode, everyone must have finished _tmpTest. For example, 25
                    // participants with 20 finished opens the confirmation popup, while 25 of 25
                    // ends voting at once.
                    if (session.Status == FlowSessionStatus.TestVoting)
                    {
                        if (session.Participants.Count != session.getNumberOfResponsesIfParticipantFinishTest(_tmpTest.TestId))
                            AskForQuestionConfirmation();
                        else
                            EndVoting();
                    }

                    // For a single question, participants are compared with responses to the
                    // current question. If some have not answered and more participative questions
                    // are queued, the participative confirmation is shown. If all have answered,
                    // the flow advances to the next queued question, or ends when none remain.
                    if (session.Status == FlowSessionStatus.Voting)
                    {
                        if (session.Participants.Count != ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.GetResponsesOfParticipants())
                        {
                            if (Participative && ParticipativeQuestions.Count > 0)
                                AskForQuestionParticipativeConfirmation();
                            else
                                AskForQuestionConfirmation();
                        }

                        else if (Participative && ParticipativeQuestions.Count > 0)
                            GoToNextParticipativeQuestion();
                        else
                            EndVoting();
                    }
                }
            }            
        }

        /// <summary>
        /// TimeSpan's custom format omits the sign, so a minus is prepended for negative spans. For
        /// example, -5 seconds gives "-00:00:05" and 1:02:03 gives "01:02:03". The hh specifier
        /// shows only the hours component, so any whole days are not displayed.
        /// </summary>
        public void FormatCount()
        {
          _timeQuestion=(_questiontime < TimeSpan.Zero ? "-" : string.Empty) + _questiontime.ToString(@"hh\:mm\:ss");
            RaisePropertyChanged("TimeQuestion");
        }

        /// <summary>
        /// Asks the running countdown to add time through a message; this view model does not
        /// change TimeQuestion itself.
        /// </summary>
        public void Add()
        {
            messageRouter.HandleMessage(new AddSecondsToCountMessage());
        }
        /// <summary>
        /// Writes the new time both to the selected row's text and to the matching test definition
        /// (QuestionNumber is 1-based, hence the -1). The definition's MaxTime is what
        /// StartOneQuestion later shows and sends. Requires _currentTest and a SelectedQuestion
        /// taken from _questions.
        /// </summary>
        public void SetMaxTimeStr(TimeSpan timeSpanToSet)
        {
            SelectedQuestion.QuestionTime = timeSpanToSet.ToString();
            _currentTest.QuestionDefinitions[SelectedQuestion.QuestionNumber - 1].MaxTime = timeSpanToSet;
        }
        /// <summary>
        /// Ignored once a question is launched, so a running question's time is not changed from
        /// here.
        /// </summary>
        public void UpTime()
        {
            if (QuestionLaunched) return;
            TimeSpan timeModify = new TimeSpan();
            try
            {
                // QuestionTime is written by SetMaxTimeStr as TimeSpan.ToString(), e.g.
                // "00:01:30", which TimeSpan.Parse reads back.
                timeModify = TimeSpan.Parse(SelectedQuestion.QuestionTime);
            }
            catch (Exception ex)
            {
                // On a parse failure the error is logged and timeModify stays at zero, so addTime
                // is applied to 0 seconds rather than aborting.
                log.Error(ex.Message);
            }
            // The seconds returned by EnumerationUtils.addTime are truncated to an int before the
            // TimeSpan is built.
            double time = EnumerationUtils.addTime(timeModify.TotalSeconds);
            SetMaxTimeStr(new TimeSpan(0, 0, (int)time));  
            RaisePropertyChanged("SelectedQuestion");
        }

        /// <summary>
        /// Mirror of UpTime using EnumerationUtils.takeTime; it is also blocked while a question is
        /// launched and also falls back to zero on a parse failure.
        /// </summary>
        public void DownTime()
        {
            if (QuestionLaunched) return;
            TimeSpan timeModify = new TimeSpan();
            try
            {
                timeModify = TimeSpan.Parse(SelectedQuestion.QuestionTime);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            double time = EnumerationUtils.takeTime(timeModify.TotalSeconds);
            SetMaxTimeStr(new TimeSpan(0, 0, (int)time)
                ); RaisePropertyChanged("SelectedQuestion");
        }

        /// <summary>
        /// Toggles the global attention flag and mirrors it in BlockSession. While it is set,
        /// ClickStartButton refuses to launch, and the broadcast tells the devices whether to
        /// block.
        /// </summary>
        public void BlockTeacherAttention()
        {
            FlowBaseConfig.TeacherAtention = !FlowBaseConfig.TeacherAtention;
            BlockSession = FlowBaseConfig.TeacherAtention;
            // Notificacion
            messageRouter.HandleMessage(new TeacherAttentionMessage()
            {
                blockVpads = FlowBaseConfig.TeacherAtention
            });
        }

        public void OpenShowNotificationsWindow()
        {
            messageRouter.HandleMessage(new EventWindowsNotificationsHistoryMessage() { Event = EventWindows.Open });
        }

        /// <summary>
        /// Only clears the progress bars; it does not end voting or notify anything.
        /// </summary>
        public void ClickEndButton()
        {           
            ResetProgressBars();
        }

        public void ClickQuestionStatisticsButton()
        {
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage() { Event = EventWindows.Open });
        }
       
        /// <summary>
        /// Does nothing unless a question or test is launched. When already paused on the
        /// participative confirmation, it ends at once; otherwise it opens the confirmation popup,
        /// which also stops the countdown.
        /// </summary>
        public void ClickEndVotingButton()
        {
           if (!_questionLaunched) return;
           if (IsPaused)
                EndVoting();
           else
               AskForQuestionConfirmation();
        }

        /// <summary>
        /// Ends the running question or test. It shows a text-less sending popup, clears the pause,
        /// and sends the end through either TestEndMessage or SessionController. It then resets the
        /// buttons and flags for the next launch.
        /// </summary>
        private void EndVoting()
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.SENDTOVPADQUESTION;
            PopUpViewModel.ContentMessage = string.Empty;
            PopUpViewModel.HeaderText = string.Empty;
            PopUpViewModel.Show = true;
            ShowAlert = true;
            IsPaused = false;
            PausedNot = true;
            // Records whether this end happened in participative mode so that the following
            // QuestionEndProcessMessage does not start the next queued question.
            NoLauchNextQuestion = Participative;
            ResetBars();
            // TestLaunched tells a subset test from a single question. Only the test path
            // re-enables the allow-change option, which ClickStartButton hid.
            if (TestLaunched)
            { 
                TimeQuestion = string.Empty;                
                messageRouter.HandleMessage(new TestEndMessage()
                {
                    ParticipativeMode = Participative

                });
                ShowAllowChange = true;
            }
            else
               ApplicationContainer.Instance.ResolveConcrete<SessionController>().QuestionEndMessage(null,Participative);

            StartButton = rm.GetString("testvm_b_test_start");
            QuestionLaunched = false;
            TestLaunched = false;
            Voting = false;
            // Reapplies the global allow-change value through the ChangeAnswer setter, which in
            // participative mode pushes it to the current question and devices again.
            ChangeAnswer = FlowDomain.DomainConfig.AllowChangeAnswer;
        }
        /// <summary>
        /// Runs after a question has ended, from either EndVoting or GoToNextParticipativeQuestion,
        /// and chooses between starting the next queued question and closing the popup.
        /// </summary>
        public void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            TimeQuestion = string.Empty;
            ResetBars();
            // When the flag is false, the end came from GoToNextParticipativeQuestion or from a
            // non-participative end. StartParticipativeQuestion then either starts the next queued
            // question or, with an empty queue, just hides the popup.
            if (!NoLauchNextQuestion )
                StartParticipativeQuestion();
            else
            {
                // The flag is cleared before the null check, so it is cleared on every path
                // through this method.
                NoLauchNextQuestion = false;
                if (PopUpViewModel == null) { return; }
                PopUpViewModel.Show = false;                
                 ShowAlert = false;
            }
            NoLauchNextQuestion = false;
        }
        /// <summary>
        /// Hides the popup that EndVoting opened once the test end has been processed.
        /// </summary>
        public void HandleEndTestProcessMessage(EndTestProcessMessage msg)
        {
            if (PopUpViewModel == null) { return; }
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        /// <summary>
        /// A single message both opens and closes the loading spinner. The same localized loading
        /// text is used for the header and the content.
        /// </summary>
        private void HandleOpenClosePopPupSpinnerLoadingTestMessage(OpenClosePopPupSpinnerLoadingTestMessage msg)
        {
            if (msg.Open)
            {
                PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.SENDTOVPADQUESTION;
                PopUpViewModel.ContentMessage=rm.GetString("mainvm_loading");
                PopUpViewModel.HeaderText = rm.GetString("mainvm_loading");
                PopUpViewModel.Show = true;                
                ShowAlert = true;
            }
            else
            {
                PopUpViewModel.Show = false;
                ShowAlert = false;
            }
        }

        /// <summary>
        /// Shows an error popup whose Accept button calls ClosePopup. The error code chooses the
        /// localized text, and unknown codes reuse the text for a general exception.
        /// </summary>
        public void ShowGenericErrorMessageHandler(MainShowGenericErrorMessage message)
        {
            PopUpViewModel.Show = true;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
            ShowAlert = true;
            PopUpViewModel.ClickAcceptButtonCallback = ClosePopup;
            switch (message.ErrorCode)
            {
                case FlowErrorCodes.UnauthorizedAccessException:
                    PopUpViewModel.ContentMessage = rm.GetString("main_load_test_warn_blocked_file");
                    break;
                case FlowErrorCodes.Exception:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_unknown");
                    break;
                case FlowErrorCodes.FileError:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_corrupted_file");
                    break;
                case FlowErrorCodes.PowerPointBusy:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_ppt_busy");
                    break;
                case FlowErrorCodes.PowerPointException:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_ppt_exception");
                    break;
                case FlowErrorCodes.UnsuportedQuestionContent:
                    PopUpViewModel.ContentMessage = rm.GetString("main_unsoported_question_content");
                    break;
                case FlowErrorCodes.TooMuchOptions:
                    PopUpViewModel.ContentMessage = rm.GetString("main_warning_too_much_options");
                    break;
                default:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_unknown");
                    break;

            }
        }
        public void ClosePopup()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }
        /// <summary>
        /// Opens the end-voting confirmation. Accept calls ClickAcceptButton, which ends voting;
        /// Cancel calls ClickCancelButton, which restarts the countdown.
        /// </summary>
        private void AskForQuestionConfirmation()
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.CONFIRM;
            PopUpViewModel.ContentMessage = rm.GetString("testvm_end_voting");
            // The extra warning appears only when Turning devices are connected and the screen is
            // not in participative mode; otherwise any leftover extra text is cleared.
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().TurningDevicesConnected && !Participative)
                PopUpViewModel.ExtraContentMessage = rm.GetString("testvm_end_test_turning");
            else
                PopUpViewModel.ExtraContentMessage = string.Empty;
            PopUpViewModel.HeaderText = rm.GetString("testvm_end_voting_title");
            PopUpViewModel.ClickAcceptButtonCallback = ClickAcceptButton;
            PopUpViewModel.ClickCancelButtonCallback = ClickCancelButton;
            PopUpViewModel.Show = true;
            ShowAlert = true;
            RaisePropertyChanged("TestPopUpViewModel");
            // Stops the countdown while the popup is open, so no further zero ticks arrive until
            // BackToQuestion restarts it.
            messageRouter.HandleMessage(new StopQuestionCountDownMessage());
        }

        /// <summary>
        /// Participative variant of the confirmation. It sets IsPaused so ticks are ignored, and
        /// Accept moves to the next queued question instead of ending.
        /// </summary>
        private void AskForQuestionParticipativeConfirmation()
        {
            IsPaused = true ;
            PopUpViewModel.MessageType =(int)PopUpViewModel.PopupMessageTypes.CONFIRM;
            PopUpViewModel.ContentMessage = rm.GetString("testvm_end_voting");
            PopUpViewModel.HeaderText = rm.GetString("testvm_end_voting_title");
            PopUpViewModel.ExtraContentMessage = string.Empty;
            PopUpViewModel.ClickAcceptButtonCallback = ClickAcceptButtonParticipativeQuestion;
            PopUpViewModel.ClickCancelButtonCallback = ClickCancelButton;
            PopUpViewModel.Show = true;
            ShowAlert = true;
            RaisePropertyChanged("TestPopUpViewModel");
            messageRouter.HandleMessage(new StopQuestionCountDownMessage());
        }
        /// <summary>
        /// Does not hide the popup itself; GoToNextParticipativeQuestion replaces it with the
        /// sending popup.
        /// </summary>
        public void ClickAcceptButtonParticipativeQuestion()
        {
            ResetProgressBars();
            GoToNextParticipativeQuestion();
        }
        public void ClickAcceptButton()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
            EndVoting();
        }

        /// <summary>
        /// Closes the popup and resumes the question where it was paused.
        /// </summary>
        private void ClickCancelButton()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
            BackToQuestion();
        }

        /// <summary>
        /// Goes through the property setters and also raises each name explicitly.
        /// ResetProgressBars reaches the same zero state by writing the fields directly.
        /// </summary>
        private void ResetBars()
        {
            PercentStudents = 0;
            PercentStudentsBar = "0%";
            RaisePropertyChanged("PercentStudents");
            RaisePropertyChanged("PercentStudentsBar");

            PercentQuestions = 0;
            PercentQuestionsBar = "0%";
            RaisePropertyChanged("PercentQuestions");
            RaisePropertyChanged("PercentQuestionsBar");
        }

        /// <summary>
        /// Clears the pause so ticks are handled again, then tells the countdown to restart.
        /// </summary>
        public void BackToQuestion()
        {
            PausedNot = true;
            IsPaused = false;
            messageRouter.HandleMessage(new RestartCountDownQuestionMessage());
        }

        /// <summary>
        /// The response grid opens only while a question or test is launched.
        /// </summary>
        public void ClickResponseGridButton()
        {
            if (!_questionLaunched) return;
            messageRouter.HandleMessage(new EventWindowsResponseGridMessage() { Event = EventWindows.Open });
        }

        /// <summary>
        /// Advances in participative mode, confirming first when some participants have not
        /// answered.
        /// </summary>
        public void ClickNextQuestion()
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            // Essay questions skip the check. For example, 10 participants with 7 responses on a
            // multiple-choice question opens the confirmation, while the same counts on an essay
            // advance at once.
            if (session.Participants.Count != ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.GetResponsesOfParticipants() && _currentQuestion.getQuestionDefinition().QuestionType != DomainQuestionType.Essay)
            {
                AskForQuestionParticipativeConfirmation();
            }
            else
            {
                GoToNextParticipativeQuestion();
                ResetProgressBars();
            }
        }
        /// <summary>
        /// Clears the pause, shows the sending popup and ends the current question through
        /// SessionController. Unless EndVoting has set NoLauchNextQuestion, the resulting
        /// QuestionEndProcessMessage starts the next queued question.
        /// </summary>
        private void GoToNextParticipativeQuestion()
        {
            PausedNot = true;
            IsPaused = false;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.SENDTOVPADQUESTION;
            PopUpViewModel.ContentMessage = rm.GetString("testvm_sending_to_devices");
            PopUpViewModel.HeaderText = rm.GetString("testvm_sending_to_devices_title");
            PopUpViewModel.Show = true;
            ShowAlert = true;  
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().QuestionEndMessage(null, Participative);
        }

        /// <summary>
        /// Refused while voting. Otherwise it resets the session to ready with an unknown previous
        /// status and drops the loaded test.
        /// </summary>
        public void BackToMain()
        {

            if (Voting)
            {
                return;
            }
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.ChangeStatusToReady();
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.PreviousStatus = FlowSessionStatus.Unknow;
            _currentTest = null;
            messageRouter.HandleMessage(new EventWindowsTestResultsMessage() { Event = EventWindows.Close });
            // This instance handles its own Close event, so the runtime handlers are removed as
            // the window closes.
            messageRouter.HandleMessage(new EventWindowsTestMessage() { Event = EventWindows.Close });
        }

        public void Minimize()
        {
            messageRouter.HandleMessage(new TestMinimizeMessage());
        }

        
        /// <summary>
        /// Touch mode changes are ignored by this view model.
        /// </summary>
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            
        }

        /// <summary>
        /// Requests closing the whole application, not just this window.
        /// </summary>
        public override void Close()
        {
            messageRouter.HandleMessage(new TryCloseApplicationMessage());
        }

        /// <summary>
        /// Toggles the maximize state and sends it with the Maximice event; this class's window
        /// handler ignores that event. SetPin follows the same pattern for the pin state.
        /// </summary>
        public void Restore()
        {
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsTestMessage() { Maximize = Maximize, Event = EventWindows.Maximice });
        }

        public void SetPin()
        {
            PinEnable = !PinEnable;
            messageRouter.HandleMessage(new EventWindowsTestMessage() { Pin = PinEnable, Event = EventWindows.Pin });
        }

        /// <summary>
        /// Disabled rows keep their current selection. Since ReviewIfQuestionIsEnable unselects
        /// them, select-all leaves them unselected.
        /// </summary>
        private void _selectAllQuestions()
        {
            foreach (var testQuestionViewModel in Questions.Where(testQuestionViewModel => !testQuestionViewModel.QuestionDisabled))
            {
                testQuestionViewModel.QuestionSelected = _allQuestionsSelected;
            }
        }

        public void UpdateAllSelected()
        {
            // The loop can only turn this to false, so with no enabled rows the result stays true.
            // For example, 4 enabled rows with one unselected gives false.
            bool areSelected = true;
            // If one or more questions are not selected, is not all selected
            foreach (TestQuestionViewModel question in Questions.Where(question => !question.QuestionSelected && !question.QuestionDisabled))
            {
                areSelected = false;
            }
            
            _allQuestionsSelected = areSelected;
            RaisePropertyChanged("AllQuestionsSelected");
        }
        

        /// <summary>
        /// Loads a test onto the screen, publishes it to SessionController and builds its rows.
        /// </summary>
        public void HandleTestReadyMessage(TestReadyMessage msg)
        {
            // A test with no definitions is ignored, so the previous test and rows stay in place.
            // This also guarantees that _questions[0] exists below.
            if (msg.test.QuestionDefinitions.Count <= 0) return;

            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentTest = msg.test;
            _currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            _currentTest = msg.test;
            // Runs _selectAllQuestions over the previous test's rows before UpdateQuestionList
            // replaces them. The new rows are created selected regardless.
            AllQuestionsSelected = true; ;
            UpdateQuestionList();

            // Backing fields are written directly and the changes raised afterward.
            // ShuffleQuestions in particular must not go through its setter, which would write
            // back into the test.
            _authorText = _currentTest.Author;
            _testTitle = _currentTest.Title;
            _testMaxTime = _currentTest.Time.ToString();
            _shuffleQuestions = _currentTest.ShuffleQuestions;

            // Previews the first question, which also makes it the SelectedQuestion that the
            // timing buttons edit.
            SelectQuestion(_questions[0].QuestionNumber.ToString());
            Voting = false;
            _shuffleQuestionsLabel = GetShuffleQuestionsLabel();

            RaisePropertyChanged("ShuffleQuestionsLabel");
            RaisePropertyChanged("ShuffleQuestions");
            RaisePropertyChanged("EnableDifferentTestTypes");
            RaisePropertyChanged("AuthorText");
            RaisePropertyChanged("TestTitle");
            RaisePropertyChanged("TestMaxTime");
            RaisePropertyChanged("ShuffleQuestions");

            // When a remote device is enabled, the three action labels get " (1)", " (2)" and "
            // (3)" suffixes. ChangeStringsLocalization later sets them without the suffixes.
            EndVotingButton = rm.GetString("testvm_b_end_voting") + (FlowBaseConfig.RemoteDeviceEnabled ? " (1)" : string.Empty);
            ResponseGridButton = rm.GetString("testvm_b_response_grid") + (FlowBaseConfig.RemoteDeviceEnabled ? " (2)" : string.Empty);
            QuestionStatisticsButton = rm.GetString("testvm_b_show_statistics") + (FlowBaseConfig.RemoteDeviceEnabled ? " (3)" : string.Empty);

            BlockSession = FlowBaseConfig.TeacherAtention;
        }
        /// <summary>
        /// Rebuilds every row from _currentTest, resetting selection and asked state, and
        /// re-applies the device capability checks to each row.
        /// </summary>
        private void UpdateQuestionList()
        {
            _questions = new List<TestQuestionViewModel>();
            int i = 1;
            // InternalIds continue after the session's existing questions, and the counter is
            // incremented before use. For example, a session with 4 questions and a 3-question
            // test gives the ids "5", "6" and "7".
            int totalQuestion = _currentSession.Questions.Count();
            foreach(var q in _currentTest.QuestionDefinitions)
            {
                totalQuestion++;
                var question = new TestQuestionViewModel
                {
                    QuestionNumber = i,
                    InternalId = totalQuestion.ToString(),
                    QuestionTitle = q.Stem,
                    QuestionAsked = false,
                    QuestionType = q.QuestionType.ToString(),
                    QuestionContent = q.QuestionContent,
                    QuestionContentType = Convert.ToInt32(q.QuestionContentType),
                    QuestionExtContent = q.QuestionExtContent,
                    QuestionExtContentType = Convert.ToInt32(q.QuestionExtContentType),
                    QuestionValue = q.Value.ToString(),
                    QuestionTime = q.MaxTime.ToString(),
                    ContentType = (int)q.QuestionContentType,
                    ExtContentType = (int)q.QuestionExtContentType,
                    QuestionSelected = true,
                    QuestionDisabled = false,
                    QuestionTypeEnum = q.QuestionType,
                    QuestionTypeIcon = EnumerationUtils.QuestionTypeIcons[getQuestionTypeCornerstoneToFlow(q.QuestionType)]
                };
                question.QuestionTypeTraslator = q.QuestionTypeDescription();

                // The choice count is shown only for true/false, multiple-choice and
                // multiple-select types, though the answer count is stored for every row.
                if (q.QuestionType == DomainQuestionType.TrueFalse || q.QuestionType == DomainQuestionType.MultipleChoice || q.QuestionType == DomainQuestionType.MultipleSelect)
                {
                    question.ShowNumChoices = true;
                }
                else
                {
                    question.ShowNumChoices = false;
                }
                // May override the row's QuestionDisabled and QuestionSelected flags, which were
                // both set to their defaults just above.
                ReviewIfQuestionIsEnable(question);

                question.QuestionNumChoices = q.Answers.Count().ToString();

                _questions.Add(question);
                i++;
            }

            RaisePropertyChanged("Questions");
        }

        /// <summary>
        /// Maps a domain question type to the int key of EnumerationUtils.QuestionTypeIcons through
        /// two lookups: the enum's name to a flow type name, then that name to its number.
        /// Dictionary indexers throw KeyNotFoundException for a type missing from either table.
        /// </summary>
        private int getQuestionTypeCornerstoneToFlow(DomainQuestionType type)
        {
            int result = 0;
            var questionString = EnumerationUtils.domainToQuestionTypes[type.ToString()];
            return result = EnumerationUtils.QuestionTypes[questionString];
        }

        /// <summary>
        /// Enables or disables a row according to the current device capabilities; question types
        /// not listed keep whatever flags they already have. DisabledQuestionText is a single
        /// shared string, so the last disabled row reviewed decides its text.
        /// </summary>
        private void ReviewIfQuestionIsEnable(TestQuestionViewModel question)
        {
            switch (question.QuestionTypeEnum)
            {
                case DomainQuestionType.ConstructedResponse:
                    question.QuestionDisabled = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.CoQuestions;
                    question.QuestionSelected = ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.CoQuestions;
                    // A constructed-response row is disabled whenever the capability is missing.
                    // The license only chooses which explanation is shown: the general text when
                    // the license also lacks the type, otherwise the capabilities text.
                    if (!ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.CoQuestions && 
                        !ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().EnableConstructedQuestionType)
                    {
                        DisabledQuestionText = rm.GetString("testvm_disabled_question_text");
                    }
                    else
                    {
                        DisabledQuestionText = rm.GetString("testvm_disabled_captabilities_question_text");
                    }

                    break;
                // The remaining three types share one rule: a missing capability disables and
                // unselects the row, and a present one enables and selects it again.
                case DomainQuestionType.MultipleSelect:
                    if (!ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.MaQuestions)
                    {
                        question.QuestionDisabled = true;
                        question.QuestionSelected = false;
                        DisabledQuestionText = rm.GetString("testvm_disabled_captabilities_question_text");
                    }
                    else
                    {
                        question.QuestionDisabled = false;
                        question.QuestionSelected = true;
                    }
                    break;
                case DomainQuestionType.Numeric:
                    if (!ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.NuQuestions)
                    {
                        question.QuestionDisabled = true;
                        question.QuestionSelected = false;
                        DisabledQuestionText = rm.GetString("testvm_disabled_captabilities_question_text");
                    }
                    else
                    {
                        question.QuestionDisabled = false;
                        question.QuestionSelected = true;
                    }
                    break;
                case DomainQuestionType.ShortAnswer:
                    if (!ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.StQuestions)
                    {
                        question.QuestionDisabled = true;
                        question.QuestionSelected = false;
                        DisabledQuestionText = rm.GetString("testvm_disabled_captabilities_question_text");
                    }
                    else
                    {
                        question.QuestionDisabled = false;
                        question.QuestionSelected = true;
                    }
                    break;
            }
        }

        public void HandleVpadSessionInfoMessage(VpadSessionInfoMessage msg)
        {
            // An empty vPad id is shown as "---".
            SessionId = string.IsNullOrEmpty(msg.vPadId) ? "---" : msg.vPadId;
        }

        /// <summary>
        /// Builds the channel line from channel/device pairs and stores the result in actualChannel
        /// for later language changes.
        /// </summary>
        public void HandleDmSessionInfoMessage(
            DmSessionInfoMessage msg)
        {
            if (msg.ChannelsAndDevices != null && msg.ChannelsAndDevices.Count > 0)
            {
                Channel = string.Empty;
                // Each entry is prepended, so the order is reversed. For example, {A: "", B: "2"}
                // builds "A, " then "B:2, A, ", which the trim below turns into "B:2, A".
                foreach (var channelAndDevice in msg.ChannelsAndDevices)
                {
                    if (channelAndDevice.Value == string.Empty)
                    {
                        Channel = channelAndDevice.Key + ", " + Channel;
                    }
                    else
                    {
                        Channel = channelAndDevice.Key + ":" + channelAndDevice.Value + ", " + Channel;
                    }
                    
                }
                // Drops the trailing ", " that the last prepend left at the end of the string.
                Channel = Channel.Remove(Channel.Length - ", ".Length);
            }
            else
            {
                Channel = rm.GetString("mainvm_dm_no_channel");
            }
            actualChannel = Channel;
            
        }

        /// <summary>
        /// Reads the global raise-hand counter; the badge is shown only for a count above zero.
        /// </summary>
        public void RiseHand()
        {
            numOfRiseHand = FlowBaseConfig.numOfRisHands.ToString();
            AreRiseHandNotifications = FlowBaseConfig .numOfRisHands> 0;
        }

        public void HandleRiseHandMessage(RiseHandMessage msg)
        {
            numOfRiseHand = FlowBaseConfig.numOfRisHands.ToString();
            AreRiseHandNotifications = FlowBaseConfig.numOfRisHands > 0;
        }
        /// <summary>
        /// A participant change alters both the displayed count and the divisor of the progress
        /// percentages.
        /// </summary>
        public void HandleParticipantsUpdatedMessage(ParticipantsUpdatedMessage msg)
        {
            RefreshNumParticipants();
            UpdateProgress();
        }
        /// <summary>
        /// Re-runs the capability review on existing rows without rebuilding them, so asked state
        /// and other selections are kept. Nothing happens until a test is loaded.
        /// </summary>
        public void HandleSetCapabilitiesRestrictionsByDeviceMessage(SetCapabilitiesRestrictionsByDeviceMessage msg)
        {
            if (_currentTest != null && Questions != null && Questions.Any())
            {
                foreach(TestQuestionViewModel question in Questions)
                {
                    ReviewIfQuestionIsEnable(question);
                }

                RaisePropertyChanged("Questions");
            }
        }
        /// <summary>
        /// Copies the global in-progress flag into the screen block and drops the alert overlay.
        /// </summary>
        public void HandleOperationIsProcessMessage(IsOperationInProcessMessage msg)
        {
            IsMainBlock = FlowBaseConfig.OperationInProcess;
            ShowAlert = false;
        }
        /// <summary>
        /// A modal window may change the block only while no operation is running, so closing a
        /// modal cannot clear an operation's block.
        /// </summary>
        public void HandleModalWindowsIsShowing(ModalWindowsIsShowingMessage msg)
        {
            if (!FlowBaseConfig.OperationInProcess)
                IsMainBlock = msg.Show;
        }
        
        /// <summary>
        /// Survey-source counterpart of HanldleGotoPageWindowsSendingMessage; it shows the sending
        /// popup with its localized texts.
        /// </summary>
        public void HandleGotoPageWindowsSendingMessage(GotoPageWindowsSendingMessage msg)
        {
            if (msg.source != FlowQuestionSource.Survey)
                return;
            PopUpViewModel.MessageType =(int)PopUpViewModel.PopupMessageTypes.SENDTOVPADQUESTION;
            PopUpViewModel.ContentMessage = rm.GetString("testvm_sending_to_devices");
            PopUpViewModel.HeaderText = rm.GetString("testvm_sending_to_devices_title");
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Delivery to all devices has finished, so the sending popup is closed.
        /// </summary>
        public void HandleQuestionSendAllDevicesMessage(QuestionSendAllDevicesMessage msg)
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public void HandleShowSendingToDevicesMessage(ShowSendingToDevicesMessage msg)
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.SENDTOVPADQUESTION;
            PopUpViewModel.ContentMessage = rm.GetString("testvm_sending_to_devices");
            PopUpViewModel.HeaderText = rm.GetString("testvm_sending_to_devices_title");
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        public void HandleHideSendingToDevicesMessage(HideSendingToDevicesMessage msg)
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        #endregion

        /// <summary>
        /// Stores the count and raises the change; the view then re-reads the live count through
        /// the NumParticipants getter.
        /// </summary>
        private void RefreshNumParticipants()
        {
            _numParticipants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipants();
            RaisePropertyChanged("NumParticipants");
        }

        /// <summary>
        /// Pulls the vPad session id and DM channel from SessionController when the window opens.
        /// </summary>
        private void RefreshSessionInfo()
        {
            SessionId = ApplicationContainer.Instance.ResolveConcrete<SessionController>().VpadSessionId;

            Channel = ApplicationContainer.Instance.ResolveConcrete<SessionController>().DMChannel;
            // An empty DM channel marks the screen as having no device and shows the localized
            // no-channel text. actualChannel is not changed here.
            IfNoDevice = string.IsNullOrEmpty(Channel);
            if(IfNoDevice)
                Channel = rm.GetString("mainvm_dm_no_channel");
        }

        #region View Model Properties

        private ContentViewModel _contentViewModel;

        public ContentViewModel ContentViewModel
        {
            get { return _contentViewModel; }
            set
            {
                SetProperty(ref _contentViewModel, value);
            }
        }

        private TestQuestionViewModel _selectedQuestion;

        public TestQuestionViewModel SelectedQuestion
        {
            get { return _selectedQuestion; }
            set
            {
                SetProperty(ref _selectedQuestion, value);
            }
        }

        private PopUpViewModel _popUpViewModel;

        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set
            {
                SetProperty(ref _popUpViewModel, value);
            }
        }

        private bool _showAlert;

        /// <summary>
        /// Overlay flag that almost every popup change sets together with PopUpViewModel.Show.
        /// </summary>
        public bool ShowAlert
        {
            get { return _showAlert; }
            set
            {
                SetProperty(ref _showAlert, value);
            }
        }

        public OptionsViewModel OptionsViewModel { get; set; }



        #endregion


        #region Preview and Selection

        /// <summary>
        /// Marks the row whose number matches qn as previewed and clears the preview flag on every
        /// other row. A number that matches no row leaves none previewed.
        /// </summary>
        public void SelectQuestion(string qn)
        {
            foreach(var question in _questions)
            {
                // int.Parse runs for each row and throws FormatException on non-numeric text.
                if (int.Parse(qn) == question.QuestionNumber)
                {
                    PreviewQuestion(question);
                }
                else
                {
                    question.QuestionPreview = false;
                }
            }
            // Reinitialises the script-side content viewer after the preview content changes.
            ExecuteScriptFunction("InitContentViewer", string.Empty);
            ExecuteScriptFunction("AddHandlersToIframe");
            
        }

        /// <summary>
        /// Maps the row back to its definition by 1-based number and loads that definition into the
        /// content viewer.
        /// </summary>
        private void PreviewQuestion(TestQuestionViewModel q)
        {
            q.QuestionPreview = true;
            SelectedQuestion = q;
            var question = _currentTest.QuestionDefinitions[q.QuestionNumber - 1];
            this.ContentViewModel.SetValues(question);
            RaisePropertyChanged("ContentViewModel");
        }

        public void CheckSelected()
        {
            // For example, 5 enabled rows with 5 selected gives true; 4 of 5 gives false.
            int numSelected = Questions.Count(q => q.QuestionSelected && !q.QuestionDisabled);
            // Only enabled questions are counted, as in UpdateAllSelected. The field is set
            // directly so the setter does not overwrite every question's selection.
            _allQuestionsSelected = numSelected == Questions.Count(q => !q.QuestionDisabled);
            RaisePropertyChanged("AllQuestionsSelected");
        }

        #endregion

        /// <summary>
        /// Intentionally empty; ClickResponseGridButton opens the response grid.
        /// </summary>
        public void ClickResponseGrid()
        {
        }

        /// <summary>
        /// Per-question statistics apply in participative mode or during single-question voting;
        /// otherwise the test results window opens.
        /// </summary>
        public void ClickQuestionStatistics()
        {
            if(Participative || ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowSessionStatus.Voting)
                messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage() { Event = EventWindows.Open });
            else
                messageRouter.HandleMessage(new EventWindowsTestResultsMessage() { Event = EventWindows.Open });
        }

        /// <summary>
        /// Launches the selected questions, either one at a time or as a single timed test.
        /// </summary>
        public void ClickStartButton()
        {
            // NumParticipants returns the controller's live count as a string, hence the
            // comparison with "0".
            if (NumParticipants == "0") return;
            if (BlockSession) return;

            messageRouter.HandleMessage(new HideAllWindowsMessage());

            List<FlowQuestionDefinition> tmpQuestions = new List<FlowQuestionDefinition>();

            // Selected rows are collected in row order. Only QuestionSelected is checked here, so
            // disabled rows are excluded only because the capability review unselected them.
            foreach (var q in Questions)
            {
                if (q.QuestionSelected)
                {
                   tmpQuestions.Add(_currentTest.QuestionDefinitions[q.QuestionNumber - 1]);
                }
            }
            // Windows have already been hidden by this point, even when the selection is empty.
            if (tmpQuestions.Count == 0) return;

            // In participative mode all selected questions are queued and the first is started.
            // Next is offered only when at least one more will remain.
            if (Participative)
            {
                if (tmpQuestions.Count > 1)
                    NextButton = true;
                ParticipativeQuestions = tmpQuestions;
                StartParticipativeQuestion();
                ChangeAnswer= FlowDomain.DomainConfig.AllowChangeAnswer;
            }
            else
            {
                Participative = false;
                NextButton = false;
                // A single selected question runs through the participative single-question flow
                // rather than as a one-question test. Several run as a test, with the allow-change
                // option hidden.
                if (tmpQuestions.Count == 1)
                {
                    Participative = true;
                    StartOneQuestion(tmpQuestions[0]);

                }
                else
                {
                    ShowAllowChange = false;
                    StartSelectedQuestions();
                }
            }
        }

        /// <summary>
        /// Starts the head of the participative queue and removes it; with an empty queue it only
        /// hides the popup.
        /// </summary>
        private void StartParticipativeQuestion()
        {
            
            if (ParticipativeQuestions.Count == 0)
            {
                PopUpViewModel.Show = false;
                ShowAlert = false;
                
            }                
            else
            {
                StartOneQuestion(ParticipativeQuestions[0]);
                ParticipativeQuestions.Remove(ParticipativeQuestions[0]);
                // For example, with 3 queued, Next stays visible after the first start (2 left)
                // and is hidden after the third start leaves the queue empty.
                if (ParticipativeQuestions.Count == 0)
                {
                    NextButton = false;
                }
                    
            }
        }

        public void OpenUsersManagement()
        {
            messageRouter.HandleMessage(new EventWindowsUsersManagementMessage() { Event = EventWindows.Open });
        }

        public void OpenSessionManagement()
        {
            messageRouter.HandleMessage(new EventWindowsSessionManagement() { Event = EventWindows.Open });
        }

        /// <summary>
        /// Starts one definition as a single question and updates the screen state to voting.
        /// </summary>
        private void StartOneQuestion(FlowQuestionDefinition questionDefinition)
        {
            TestLaunched = false;
            QuestionLaunched = true;
            var question = new FlowQuestion();
            question.QuestionSource = FlowQuestionSource.Survey;
            // The question carries the result of Clone() rather than the test's own definition
            // object. The allow-change value from DomainConfig is then written onto that
            // question's definition.
            var deepCopyQuestionDefinition = questionDefinition.Clone();
            question.setQuestionDefinition(deepCopyQuestionDefinition);
            question.getQuestionDefinition().AllowChangeAnswer = FlowDomain.DomainConfig.AllowChangeAnswer;

            // Looks up the definition in the test to find its row. Queued definitions are taken
            // from _currentTest.QuestionDefinitions, so IndexOf finds them.
            int index = _currentTest.QuestionDefinitions.IndexOf(questionDefinition);
            int questionNumber = index + 1;
            SelectQuestion(questionNumber.ToString());
            // Marks the launched row as asked, using the same 0-based index.
            Questions.ElementAt(index).QuestionAsked = true;

            StartButton = rm.GetString("testvm_b_end_voting");

            _currentQuestion = question;
            Voting = true;
            var timeQ = _currentQuestion.getQuestionDefinition().MaxTime;
            TimeQuestion = timeQ.ToString();
            // While the window is open, this message also reaches HandleQuestionStartMessage here,
            // which refreshes progress.
            messageRouter.HandleMessage(new QuestionStartMessage() { question = question });
        }

        /// <summary>
        /// Builds a test containing only the selected definitions, scaled in time, with its models
        /// renumbered, then starts it.
        /// </summary>
        private void StartSelectedQuestions()
        {
            List<FlowQuestionDefinition> tmpQuestions = new List<FlowQuestionDefinition>();

            foreach (var q in Questions.Where(q => q.QuestionSelected))
            {
                q.QuestionAsked = true;
                tmpQuestions.Add(_currentTest.QuestionDefinitions[q.QuestionNumber - 1]);
            }

            _tmpTest = new FlowTestDefinition();
            _tmpTest.Source = _currentTest.Source;
            _tmpTest.Description = _currentTest.Description;
            _tmpTest.Time = _currentTest.Time;
            _tmpTest.Title = _currentTest.Title;
            _tmpTest.QuestionDefinitions = tmpQuestions;
            // The time is overwritten here with the share of the full test time that matches the
            // share of questions kept.
            _tmpTest.Time = CalculatePercentTestTime(_tmpTest, tmpQuestions.Count);
            // Must run after QuestionDefinitions is set, because calculateTestModels looks up
            // positions within the subset.
            _tmpTest.TestModels = calculateTestModels(_tmpTest);
            _tmpTest.ShuffleQuestions = _shuffleQuestions;
            // A fresh id for each launch keeps this run's finished participants and response
            // counts apart from earlier runs.
            _tmpTest.TestId = Guid.NewGuid().ToString();

            TestLaunched = true;
            QuestionLaunched = true;

            StartButton = rm.GetString("testvm_b_end_voting");
            Voting = true;
            var timeQ = _tmpTest.Time;
            TimeQuestion = timeQ.ToString();
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage() { Event = EventWindows.Close });
            messageRouter.HandleMessage(new TestStartMessage() { test = _tmpTest });
        }

        /// <summary>
        /// Rewrites each model's question order for the subset. Positions of unselected rows are
        /// dropped, and the remaining original indices become indices into the subset.
        /// </summary>
        private List<FlowTestModel> calculateTestModels(FlowTestDefinition _tmpTest)
        {
            List<FlowTestModel> _tmpTestModels = new List<FlowTestModel>();
            foreach (FlowTestModel tm in _currentTest.TestModels)
            {
                FlowTestModel ftm = new FlowTestModel();
                ftm.TestName = tm.TestName;
                ftm.QuestionOrder = new List<int>();
                foreach (int qo in tm.QuestionOrder.Where(qo => Questions.ElementAt(qo).QuestionSelected))
                {
                    // For example, an order [2, 0, 3, 1] with rows 0, 2 and 3 selected gives
                    // subset [d0, d2, d3]. The filtered order [2, 0, 3] then maps to [1, 0, 2].
                    ftm.QuestionOrder.Add(_tmpTest.QuestionDefinitions.IndexOf(_currentTest.QuestionDefinitions.ElementAt(qo)));
                }
                _tmpTestModels.Add(ftm);
            }
            return _tmpTestModels;
        }

        /// <summary>
        /// Scales the test's time by the share of questions kept.
        /// </summary>
        private TimeSpan CalculatePercentTestTime(FlowTestDefinition test, int questionNumber)
        {
            // The percentage is computed in integer arithmetic before conversion to double, so it
            // truncates. For example, 2 of 3 questions gives 66, and a 60-minute test then gets
            // 2376 seconds (00:39:36). HandleTestReadyMessage rejects empty tests, so the count is
            // never zero here.
            double percent = questionNumber * 100 / _currentTest.QuestionDefinitions.Count;
            var percentInSeconds = (percent * test.Time.TotalSeconds) / 100;
            TimeSpan time = TimeSpan.FromSeconds(percentInSeconds);
            return time;
        }

        /// <summary>
        /// Reapplies every localized label, including the window script's initialisation.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        public void HandleQuestionStatisticsUpdatedMessage(QuestionStatisticsUpdatedMessage msg)
        {
            UpdateProgress();
        }

        public void HandleQuestionStartMessage(QuestionStartMessage msg)
        {
            UpdateProgress();
        }

        //En el caso de que se cambie la licencia cuando estemos en vista de configuración de pruebas
        private void HandleCurrentLicenseChangedMessage(CurrentLicenseChangedMessage msg)
        {
            // Rebuilding the rows re-applies the capability checks, but it also resets every
            // selection and asked flag, and it needs a loaded test.
            ApplyLicenseRestrictions();
        }

        private void ApplyLicenseRestrictions()
        {
            UpdateQuestionList();
        }

        /// <summary>
        /// Single-question voting updates only the student bar, and test voting updates both bars.
        /// Any other status leaves the bars as they are.
        /// </summary>
        private void UpdateProgress()
        {
            _currentStatus = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status;
            if (_currentStatus ==FlowSessionStatus.Voting)
                CalculateStudentProgress();
            if (_currentStatus != FlowSessionStatus.TestVoting) return;
            CalculateStudentProgress();
            CalculateQuestionProgress();
        }

        /// <summary>
        /// Computes the share of participants who have answered the current question or finished
        /// the current test. Integer division truncates, so 2 of 3 shows 66.
        /// </summary>
        private void CalculateStudentProgress()
        {
            int numOfResponses = -1;
            int participants;
            // The factor stays 1, so the divisor is just the participant count.
            int factor = 1;
            participants = _currentSession.Participants.Count;
            if (_currentStatus == FlowSessionStatus.Voting)
            {
                // Responses are counted by the running question's InternalId. For example, 7
                // responses from 28 participants gives 25.
                numOfResponses = _currentSession.getNumberOfResponsesByInternalId(_currentQuestion.getQuestionDefinition().InternalId);
                if (numOfResponses == 0 || participants == 0)
                {
                    _percentStudents = 0;
                }
                else
                {
                    _percentStudents = (numOfResponses * 100) / (participants * factor);
                }
                _percentStudentsBar = _percentStudents + Constants.PERCENT_SYMBOL;
            }
            else
            {
                // In test mode the count is participants who finished _tmpTest. Here only a zero
                // participant count is special-cased, since the division needs a non-zero divisor.
                numOfResponses = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.getNumberOfResponsesIfParticipantFinishTest(_tmpTest.TestId);
                if (participants == 0)
                {
                    _percentStudents = 0;
                }
                else
                {
                    _percentStudents = (numOfResponses * 100) / participants;
                }
                _percentStudentsBar = _percentStudents + Constants.PERCENT_SYMBOL;

            }
            RaisePropertyChanged("PercentStudentsBar");
            RaisePropertyChanged("PercentStudents");
        }

        /// <summary>
        /// Computes the overall share of expected answers for the running test, where every
        /// participant is expected to answer every question.
        /// </summary>
        private void CalculateQuestionProgress()
        {
            var totalQuestions = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetQuestionNumberFromIdTest(_tmpTest.TestId);
            var participants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipants();
            var totalResponses = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.getNumberOfResponsesByIdTest(_tmpTest.TestId);
            if (totalQuestions == 0 || totalResponses == 0 || participants == 0)
            {
                _percentQuestions = 0;
            }
            else
            {
                // For example, 4 questions and 10 participants make 40 expected answers; 30
                // responses give 30 * 100 / 40 = 75.
                _percentQuestions = (totalResponses * 100) / (totalQuestions * participants);
            }
            _percentQuestionsBar = _percentQuestions + Constants.PERCENT_SYMBOL;
            RaisePropertyChanged("PercentQuestionsBar");
            RaisePropertyChanged("PercentQuestions");
        }

        /// <summary>
        /// Writes the backing fields directly and raises each change, bypassing the setters that
        /// ResetBars uses.
        /// </summary>
        private void ResetProgressBars()
        {
            _percentQuestionsBar = "0%";
            _percentQuestions = Constants.ZERO_INT;
            RaisePropertyChanged("PercentQuestionsBar");
            RaisePropertyChanged("PercentQuestions");
            _percentStudentsBar = "0%";
            _percentStudents = Constants.ZERO_INT;
            RaisePropertyChanged("PercentStudentsBar");
            RaisePropertyChanged("PercentStudents");
        }

        #region ChangeStringLocaleProperties
        /// <summary>
        /// Reloads every label from the resource manager after running the window script's
        /// InitTest.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            ExecuteScriptFunction("InitTest", string.Empty);
            ListenTeacherTooltip = rm.GetString("footer_listen_tooltip");
            TouchModeTooltip = rm.GetString("footer_touch_tooltip");
            NotificationsTooltip = rm.GetString("footer_notifications_tooltip");
            OpenUsersManagementLabel = rm.GetString("testvm_b_manage_part");
            OpenSessionManagementLabel = rm.GetString("testvm_b_session_results");
            VpadSessionLabel = rm.GetString("testvm_vpad_session");
            // A channel line built from device info is kept; only an empty one gets the localized
            // no-channel text.
            if (string.IsNullOrEmpty(actualChannel))
                Channel = rm.GetString("mainvm_dm_no_channel");
            NumParticipantsLabel = rm.GetString("testvm_num_participants");
            TestMaxTimeLabel = rm.GetString("testvm_max_time");
            BackToMainText = rm.GetString("testvm_back_to_main");
            AuthorLabel = rm.GetString("testvm_l_author");
            TestTitleLabel = rm.GetString("testvm_l_title");

            // The action labels are set here without the remote-device suffixes that
            // HandleTestReadyMessage adds.
            StartButton = rm.GetString("testvm_b_test_start");
            EndVotingButton = rm.GetString("testvm_b_end_voting");
            QuestionStatisticsButton = rm.GetString("testvm_b_show_statistics");
            ResponseGridButton = rm.GetString("testvm_b_show_response_grid");
            NextQuestionButton = rm.GetString("testvm_b_next_question");
            QuestionsProgressLabel = rm.GetString("testvm_l_question_progress");
            StudentsProgressLabel = rm.GetString("testvm_l_student_progress");

            QuestionOptionsLabel = rm.GetString("name_form_settings");
            QuestionTypeLabel = rm.GetString("testvm_l_type");
            QuestionNumChoicesLabel = rm.GetString("testvm_l_num_choices");
            QuestionValueLabel = rm.GetString("testvm_l_question_value");
            QuestionTimeLabel = rm.GetString("testvm_l_question_time");

            TextAllowChange =rm.GetString("testvm_l_allow_changes");
            ShuffleQuestionsLabel = GetShuffleQuestionsLabel();

            ParticipativeLabel = rm.GetString("testvm_l_participative");
            ParticipativeInfo = rm.GetString("testvm_l_participative_info");
            SelectAllText = rm.GetString("testvm_l_select_all");
            DisabledQuestionText = rm.GetString("testvm_disabled_question_text");
        }

        /// <summary>
        /// Uses the plain shuffle text when no test is loaded or the test has no models; otherwise
        /// it lists the models.
        /// </summary>
        private string GetShuffleQuestionsLabel()
        {
            if (_currentTest == null)
            {
                return rm.GetString("testvm_l_shuffle_questions");
            }
            return _currentTest.TestModels.Count == 0 ? rm.GetString("testvm_l_shuffle_questions") : GetShuffleQuestionsLabelWithModels();
        }
        /// <summary>
        /// Builds the models label as the models text, then the model numbers between
        /// Constants.LEFT_PAR and Constants.RIGHT_PAR separated by Constants.COMA. " + " and the
        /// shuffle text follow.
        /// </summary>
        private string GetShuffleQuestionsLabelWithModels()
        {
            var longString = rm.GetString("testvm_l_models") + " ";
            // Numbers run from 1 to the model count. With 3 models the loop appends LEFT_PAR, "1",
            // COMA, "2", COMA, "3", RIGHT_PAR.
            for (var i = 1; i <= _currentTest.TestModels.Count; i++)
            {
                if (i == 1)
                {
                    longString += Constants.LEFT_PAR;
                }
                longString += i.ToString();
                if (i == _currentTest.TestModels.Count)
                {
                    longString += Constants.RIGHT_PAR;
                }
                else
                {
                    longString += Constants.COMA;
                }
            }

            // The shuffle text is joined with " + " plus Constants.SPACE, making clear that models
            // and shuffling combine.
            longString += " + ";
            longString = longString + Constants.SPACE + rm.GetString("testvm_l_shuffle_questions");
            return longString;
        }
        #endregion Change_stringLocalization

       
    }
}
