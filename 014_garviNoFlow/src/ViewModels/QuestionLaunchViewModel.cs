/*
 * View model for the screen shown while a question is open for voting: it shows the countdown, the
 * share of participants who have answered and a confirmation popup for ending the vote. The
 * constructor registers handlers that live for the object's whole lifetime. EnableHandlers and
 * DisableHandlers add and remove the stats, join and external-stop handlers while the screen is
 * visible. Stats updates drive the countdown text and decide, at zero, whether to end the question
 * at once or ask first. IsPaused is the shared switch: EndQuestion only ends the vote while
 * paused, and otherwise pauses and opens the popup, whose accept and cancel callbacks lead back
 * into EndQuestion or BacktoQestion.
 */
using System;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using FlowDomain;
using garviNo.Flow.Services;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.FlowUtils;

namespace garviNo.Flow.ViewModels
{
    public class QuestionLaunchViewModel : FlowViewModel
    {
        /// <summary>
        /// Remaining time from the latest stats update; FormatCount renders it, and the minimise
        /// handler forwards it.
        /// </summary>
        System.TimeSpan questiontime;
        /// <summary>
        /// Set from a PowerPoint question message; when it is set, EndQuestion clears it instead of
        /// navigating back to the home page.
        /// </summary>
        bool prepareQuestionAlready = false;

        public bool continuecount = true;
        string counttime;

        /// <summary>
        /// True when the started question's MaxTime is zero, which stops FormatCount from adding a
        /// minus sign to negative times.
        /// </summary>
        bool questionWhitTime0 = false;
        /// <summary>
        /// The question received from PowerPoint, stored while pending and cleared when the message
        /// carries none.
        /// </summary>
        FlowQuestion prepQuestion = null;

        private string _bstop;
        private string _textLaunchQuestion;
        private string _bbstop;
        private string _tresponseGrid;
        private string _textAllowChange;
        private string _bshowReports;
        private bool _isPaused;
        private bool _changeAnswer;
        private string _timeQuestion;
        private int percentStudents = 0;
        private string percentStudentsBar = "0%";

        public QuestionLaunchViewModel()
        {
            messageRouter.AddHandler<QuestionStartMessage>(HandleQuestionStartMessage);
            messageRouter.AddHandler<BacktoQuestionLaunchPage>(HandleBacktoQuestionLaunchPage);
            messageRouter.AddHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.AddHandler<MinimiceMainMessage>(HandleMinimiceMainMessage);
            messageRouter.AddHandler<ReciveNewQuestionFromPPT>(HandleReciveNewQuestionFromPPT);
            messageRouter.AddHandler<DesMinimiceMainMessage>(HandleDesMinimiceMainMessage);

            this.PopUpViewModel = new PopUpViewModel();
        }

        /// <summary>
        /// The Visible check keeps the three handlers from being registered twice; DisableHandlers
        /// must run before a later call can register them again.
        /// </summary>
        public void EnableHandlers()
        {
            if (Visible == true)
            {
                return;
            }
            messageRouter.AddHandler<QuestionStatsUpdateMessage>(HandleQuestionStatsUpdateMessage);
            messageRouter.AddHandler<ParticipantJoinsMessage>(HandleParticipantJoinsMessage);
            messageRouter.AddHandler<ExternalStopQuestionRequestMessage>(HandleExternalStopQuestionRequestMessage);
            Visible = true;
        }

        /// <summary>
        /// Removes the handlers without checking Visible and clears it, so the next EnableHandlers
        /// call registers them afresh.
        /// </summary>
        public void DisableHandlers()
        {
            messageRouter.RemoveHandler<QuestionStatsUpdateMessage>(HandleQuestionStatsUpdateMessage);
            messageRouter.RemoveHandler<ParticipantJoinsMessage>(HandleParticipantJoinsMessage);
            messageRouter.RemoveHandler<ExternalStopQuestionRequestMessage>(HandleExternalStopQuestionRequestMessage);
            Visible = false;
        }

        public string BStop
        {
            get { return _bstop; }
            set { SetProperty(ref _bstop, value);}
        }
        public string TextLaunchQuestion
        {
            get { return _textLaunchQuestion; }
            set { SetProperty(ref _textLaunchQuestion, value);}
        }
        public string BBackToQuestion
        {
            get { return _bbstop; }
            set { SetProperty(ref _bbstop, value);}
        }
        public string TextResponseGrid
        {
            get { return _tresponseGrid; }
            set { SetProperty(ref _tresponseGrid, value); }
        }
        public string TextAllowChange
        {
            get { return _textAllowChange; }
            set { SetProperty(ref _textAllowChange, value);}
        }
        public string BShowReports
        {
            get { return _bshowReports; }
            set { SetProperty(ref _bshowReports, value);}
        }
        public bool IsPaused { 
            get { return _isPaused; } 
            set {SetProperty(ref _isPaused, value); } 
        }
        /// <summary>
        /// Each assignment copies the value into DomainConfig and into the current question's
        /// definition, and sends it to devices through vPadManager, even when the value is
        /// unchanged. SessionController.currentQuestion must be non-null here, because the setter
        /// dereferences it.
        /// </summary>
        public bool ChangeAnswer
        {
            get { return _changeAnswer; }
            set
            {
                SetProperty(ref _changeAnswer, value);
                DomainConfig.AllowChangeAnswer = ChangeAnswer;
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.getQuestionDefinition().AllowChangeAnswer = ChangeAnswer;
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().vPadManager.sendMultipleChancesChanged(DomainConfig.AllowChangeAnswer);
            }
        }

        public string TimeQuestion
        {
            get
            {
                return _timeQuestion;
            }
            set { SetProperty(ref _timeQuestion, value); }
        }

        /// <summary>
        /// Progress is recalculated first, before the status and pause checks. The countdown is
        /// updated only while the session is Voting and not paused, so the popup's frozen state is
        /// not overwritten.
        /// </summary>
        public void HandleQuestionStatsUpdateMessage(QuestionStatsUpdateMessage msg)
        {
            calculateStudentProgress();
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            if(session.Status != FlowDomain.FlowSessionStatus.Voting)
            {
                return;
            }
            if (IsPaused == true)
            {
                return;
            }

            questiontime = msg.launchTime;
            FormatCount();

            // At zero time the question ends without asking when every participant has answered or
            // the definition has AutoFinish; QuestionEndMessage gets this question and false.
            if ((questiontime.TotalSeconds == 0 && session.Participants.Count == msg.question.GetResponsesOfParticipants()) || (questiontime.TotalSeconds == 0 && msg.question.getQuestionDefinition().AutoFinish))
            {
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().QuestionEndMessage(msg.question,false);
                IsPaused = false;
                return;
            }
            // Reached only when the question did not finish on its own. For example, at 0 seconds
            // with 10 participants, 7 responses and AutoFinish off, the vote pauses, asks for
            // confirmation and blanks the timer text.
            if (questiontime.TotalSeconds == 0 && session.Participants.Count != msg.question.GetResponsesOfParticipants())
            {
                IsPaused = true;
                AskForConfirmation();
                TimeQuestion = String.Empty;
            }
        }

        /// <summary>
        /// A non-null question pauses voting and asks whether to end it, remembering the question
        /// and its prepare flag; a null question discards any pending one.
        /// </summary>
        public void HandleReciveNewQuestionFromPPT(ReciveNewQuestionFromPPT msg)
        {
            if (msg.Question != null)
            {
                AskForConfirmation();
                IsPaused = true;
                TimeQuestion = String.Empty;
                prepareQuestionAlready = msg.Prepare;
                prepQuestion = msg.Question;
            }
            else
            {
                prepareQuestionAlready = false;
                prepQuestion = null;
            }
        }

        /// <summary>
        /// While not paused this only opens the confirmation popup; the vote ends on a stop request
        /// only if the screen is already paused.
        /// </summary>
        public void HandleExternalStopQuestionRequestMessage(ExternalStopQuestionRequestMessage msg)
        {
            EndQuestion();
        }

        /// <summary>
        /// Only posts AddSecondsToCountMessage; the extra time comes back through later stats
        /// updates.
        /// </summary>
        public void Add()
        {
            messageRouter.HandleMessage(new AddSecondsToCountMessage());
        }

        /// <summary>
        /// Works in two steps. The first call (not paused) pauses and shows the popup. Accepting
        /// calls this again with IsPaused true, which ends the question with a null question,
        /// resets progress and the timer text, and then either clears the prepare flag or goes back
        /// to the home page.
        /// </summary>
        public void EndQuestion()
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            if(session.Status != FlowDomain.FlowSessionStatus.Voting)
            {
                return;
            }
            if (IsPaused == true)
            {
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().QuestionEndMessage(null, false);
                PercentStudents = 0;
                PercentStudentsBar = "0%";
                // RaisePropertyChanged is raised again by name after the property setters.
                RaisePropertyChanged("PercentStudentsBar");
                RaisePropertyChanged("PercentStudents");
                IsPaused = false;
                TimeQuestion = string.Empty;
                // With a question prepared from PowerPoint, the view does not navigate away.
                if (prepareQuestionAlready)
                {
                    prepareQuestionAlready = false;
                }
                else
                {
                    BacktoQuestionLaunchPage();
                }
            }
            else
            {
                IsPaused = true;
                AskForConfirmation();
            }
        }

        public void ResponseGrid()
        {
            FlowViewModel.messageRouter.HandleMessage(new EventWindowsResponseGridMessage() { Event = EventWindows.Open});
        }

        public void QuestionStatistics()
        {
            FlowViewModel.messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage(){ Event = EventWindows.Open });
        }

        /// <summary>
        /// Cancel callback of the popup: it unpauses, puts back the saved timer text, drops
        /// SessionController's prepared question and asks for the countdown to restart.
        /// </summary>
        public void BacktoQestion()
        {
            IsPaused = false;
            TimeQuestion = counttime;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().prepareCurrentQuestion = null;
            prepareQuestionAlready = false;
            FlowViewModel.messageRouter.HandleMessage(new RestartCountDownQuestionMessage());
        }

        void HandleBacktoQuestionLaunchPage(BacktoQuestionLaunchPage msg)
        {
            BacktoQuestionLaunchPage();
        }

        void BacktoQuestionLaunchPage()
        {
            ExecuteScriptFunction("gotoPage", "homePage", "1");
        }

        /// <summary>
        /// The same popup object is reused, with its callbacks rebound on every call. It travels
        /// inside StopQuestionCountDownMessage, so the countdown stops while it is shown.
        /// </summary>
        void AskForConfirmation()
        {
            IsPaused = true;
            PopUpViewModel.MessageType = 3;
            PopUpViewModel.ContentMessage = rm.GetString("qlvm_end_voting");
            PopUpViewModel.HeaderText = rm.GetString("qlvm_end_voting_title");
            PopUpViewModel.ClickAcceptButtonCallback = EndQuestion;
            PopUpViewModel.ClickCancelButtonCallback = BacktoQestion;
            messageRouter.HandleMessage(new StopQuestionCountDownMessage() { popUpViewModel = this.PopUpViewModel});
        }

        public void FormatCount()
        {
            FormatCount(questiontime);
        }

        /// <summary>
        /// The custom TimeSpan format never prints a sign and shows hours without days, so the
        /// minus is added by hand. For example, minus 5 seconds gives "-00:00:05", or "00:00:05"
        /// for a zero-MaxTime question, and 90 seconds gives "00:01:30". The backing field is
        /// written directly, and the change is raised afterwards.
        /// </summary>
        public void FormatCount(System.TimeSpan fquestiontime)
        {
            _timeQuestion = (fquestiontime < TimeSpan.Zero && questionWhitTime0 == false ? "-" : string.Empty) + fquestiontime.ToString(@"hh\:mm\:ss");
            RaisePropertyChanged("TimeQuestion");
        }

        /// <summary>
        /// The status arrives as a string, so only an exact match with the Voting name forwards the
        /// remaining time and the last question.
        /// </summary>
        public void HandleMinimiceMainMessage(MinimiceMainMessage msg)
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            // The state is compared as a string against the voting status name, so the message
            // must carry exactly that text.
            if (msg.aplicationStatus.CompareTo(FlowDomain.FlowSessionStatus.Voting.ToString()) == 0)
            {
                messageRouter.HandleMessage(new SetTimeExtendMinimiceMessage() { time = questiontime, question = (FlowQuestion)session.GetLastQuestion() });
            }
        }

        /// <summary>
        /// Restoring the main window refreshes progress only during voting.
        /// </summary>
        public void HandleDesMinimiceMainMessage(DesMinimiceMainMessage msg)
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            if(session.Status == FlowDomain.FlowSessionStatus.Voting)
            {
                calculateStudentProgress();
            }
        }

        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// When remote devices are enabled, the first three labels get " (1)", " (2)" and " (3)"
        /// appended.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            BStop = rm.GetString("qlvm_end_voting_question") + (FlowBaseConfig.RemoteDeviceEnabled == true ? " (1)" : string.Empty);
            TextResponseGrid =rm.GetString("qlvm_open_response_grid") + (FlowBaseConfig.RemoteDeviceEnabled == true ? " (2)" : string.Empty);
            BShowReports = rm.GetString("qlvm_open_question_statistics") + (FlowBaseConfig.RemoteDeviceEnabled == true ? " (3)" : string.Empty);
            TextAllowChange = rm.GetString("qlvm_allow_change_answer");
            BBackToQuestion = rm.GetString("qlvm_b_back_question");
            TextLaunchQuestion = rm.GetString("qlvm_b_start_question");
        }

        /// <summary>
        /// Touch mode changes leave this view unchanged.
        /// </summary>
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            
        }

        private PopUpViewModel _popUpViewModel;

        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty(ref _popUpViewModel, value); }
        }

        public int PercentStudents
        {
            get 
            {
                return percentStudents;
            }
            set 
            {
                SetProperty(ref percentStudents, value);
            }
        }

        public string PercentStudentsBar
        {
            get
            {
                return percentStudentsBar;
            }
            set
            {
                SetProperty(ref percentStudentsBar, value);
            }
        }

        /// <summary>
        /// Integer division truncates. For example, 2 responses from 3 participants gives 200 / 3 =
        /// 66 and "66%". A zero on either side gives 0 and avoids dividing by zero. The fields are
        /// written directly, and both changes are raised together.
        /// </summary>
        private void calculateStudentProgress()
        {
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status != FlowDomain.FlowSessionStatus.Voting)
            {
                return;
            }
            int responses = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.GetResponsesOfParticipants();
            int participants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipants();
            if (responses == 0 || participants == 0)
            {
                percentStudents = 0;
            }
            else
            {
                percentStudents = (responses * 100) / participants;
            }
            percentStudentsBar = this.percentStudents + "%";
            RaisePropertyChanged("PercentStudentsBar");
            RaisePropertyChanged("PercentStudents");
        }

        public void HandleParticipantJoinsMessage(ParticipantJoinsMessage msg)
        {
            calculateStudentProgress();
        }

        public void HandleQuestionSendAllDevicesMessage(QuestionSendAllDevicesMessage msg)
        {
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowDomain.FlowSessionStatus.Voting)
            {
                calculateStudentProgress();
            }
        }

        /// <summary>
        /// Starting a question unpauses the view and zeroes progress before recalculating it.
        /// </summary>
        public void HandleQuestionStartMessage(QuestionStartMessage msg)
        {
            this.IsPaused = false;
            PercentStudents = 0;
            PercentStudentsBar = "0%";
            RaisePropertyChanged("PercentStudents");
            RaisePropertyChanged("PercentStudentsBar");
            // ChangeAnswer is assigned only when it differs from DomainConfig, because its setter
            // also rewrites the question definition and notifies devices.
            if ((DomainConfig.AllowChangeAnswer == true && ChangeAnswer == false) || 
                (DomainConfig.AllowChangeAnswer == false && ChangeAnswer == true))
            {
                ChangeAnswer = DomainConfig.AllowChangeAnswer;
            }
            calculateStudentProgress();
            if (msg.question.getQuestionDefinition().MaxTime.TotalSeconds == 0)
            {
                questionWhitTime0 = true;
            }
            else
            {
                questionWhitTime0 = false;
            }
            // The countdown text first shows the question's full MaxTime, until stats updates
            // replace it.
            FormatCount(msg.question.getQuestionDefinition().MaxTime);
        }

        private bool _showAlert;
        public bool ShowAlert
        {
            get { return _showAlert; }
            set { SetProperty(ref _showAlert, value); }
        }
        
        /// <summary>
        /// Closing this view does nothing.
        /// </summary>
        public override void Close()
        {
        }
    }
}
