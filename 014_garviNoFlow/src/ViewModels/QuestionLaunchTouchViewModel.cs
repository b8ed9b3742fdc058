/*
 * Runs the touch-mode screen for a question in progress: it shows the countdown, the share of
 * participants who have answered and the allow-change-answer switch, and it ends voting through a
 * confirmation popup. The constructor subscribes only to the window-open message. The eleven other
 * handlers are added when the launch page event arrives and removed on the Open event. Countdown
 * updates go through FormatCount into TimeQuestionTouch, and the response, join, comment and
 * send-to-all messages recompute PercentStudents. Ending takes two steps: AskForConfirmation sets
 * IsPausedTouch and shows the popup. Its accept button calls EndQuestionTouch again, which now
 * ends the question; its cancel button calls BacktoQestion, which restarts the countdown.
 */
using System;
using garviNo.Flow.Services;
using FlowDomain;
using garviNo.FlowUtils;
using Spinnaker.Core;
using System.Drawing.Imaging;
using garviNo.Flow.Messages;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Flow.ViewModels
{
    public class QuestionLaunchTouchViewModel : FlowViewModel
    {
        public bool continuecount = true;
        /// <summary>
        /// Last countdown value, taken from each stats update or from the question's MaxTime at
        /// start. FormatCount renders it, and the minimize handler forwards it.
        /// </summary>
        private TimeSpan questiontime;
        /// <summary>
        /// Set from a new-question message. When it is true, ending the question clears it instead
        /// of returning to the home page.
        /// </summary>
        private bool prepareQuestionAlready;
        private string counttime;
        /// <summary>
        /// Set when a started question has a MaxTime of zero. FormatCount then leaves out the minus
        /// sign for negative times.
        /// </summary>
        private bool questionWhitTime0Touch;
        /// <summary>
        /// Holds the question carried by the last new-question message; cleared when a message
        /// arrives without one.
        /// </summary>
        private FlowQuestion prepQuestion;
        private string _bstop;
        private string _textLaunchQuestion;
        private string _bbstop;
        private string _tresponseGrid;
        private string _textAllowChange;
        private string _bshowReports;

        /// <summary>
        /// Only the window-open handler is registered here, so the screen ignores session traffic
        /// until EnableHandlers runs for the launch page event.
        /// </summary>
        public QuestionLaunchTouchViewModel()
        {
            messageRouter.AddHandler<EventWindowOpenTouchModeMessage>(HandleEventWindowOpenTouchModeMessage);

            PopUpViewModel = new PopUpViewModel();
           
        }

        /// <summary>
        /// Must stay paired with DisableHandlers, message type for message type. A type added here
        /// but not removed there keeps reacting after the screen closes.
        /// </summary>
        private void EnableHandlers()
        {
            messageRouter.AddHandler<QuestionStatsUpdateMessage>(HandleQuestionStatsUpdateMessage);
            messageRouter.AddHandler<MinimiceMainMessage>(HandleMinimiceMainMessage);
            messageRouter.AddHandler<ReciveNewQuestionFromPPT>(HandleReciveNewQuestionFromPPT);
            messageRouter.AddHandler<ResponseReceivedMessage>(HandleResponseReceivedMessage);
            messageRouter.AddHandler<ParticipantJoinsMessage>(HandleParticipantJoinsMessage);
            messageRouter.AddHandler<QuestionStartMessage>(HandleQuestionStartMessage);
            messageRouter.AddHandler<DesMinimiceMainMessage>(HandleDesMinimiceMainMessage);
            messageRouter.AddHandler<BacktoQuestionLaunchPage>(HandleBacktoQuestionLaunchPage);
            messageRouter.AddHandler<CommentReceivedMessage>(HandleCommentReceivedMessage);
            messageRouter.AddHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.AddHandler<ExternalStopQuestionRequestMessage>(HandleExternalStopQuestionRequestMessage);

        }

        /// <summary>
        /// Removes the same handler methods that EnableHandlers added, so each removal matches its
        /// add.
        /// </summary>
        private void DisableHandlers()
        {
            messageRouter.RemoveHandler<QuestionStatsUpdateMessage>(HandleQuestionStatsUpdateMessage);
            messageRouter.RemoveHandler<MinimiceMainMessage>(HandleMinimiceMainMessage);
            messageRouter.RemoveHandler<ReciveNewQuestionFromPPT>(HandleReciveNewQuestionFromPPT);
            messageRouter.RemoveHandler<ResponseReceivedMessage>(HandleResponseReceivedMessage);
            messageRouter.RemoveHandler<ParticipantJoinsMessage>(HandleParticipantJoinsMessage);
            messageRouter.RemoveHandler<QuestionStartMessage>(HandleQuestionStartMessage);
            messageRouter.RemoveHandler<DesMinimiceMainMessage>(HandleDesMinimiceMainMessage);
            messageRouter.RemoveHandler<BacktoQuestionLaunchPage>(HandleBacktoQuestionLaunchPage);
            messageRouter.RemoveHandler<CommentReceivedMessage>(HandleCommentReceivedMessage);
            messageRouter.RemoveHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.RemoveHandler<ExternalStopQuestionRequestMessage>(HandleExternalStopQuestionRequestMessage);
        }

        public string BStop
        {
            get { return _bstop; }
            set { SetProperty(ref _bstop, value );}
        }
        public string TextLaunchQuestionTouch
        {
            get { return _textLaunchQuestion; }
            set { SetProperty(ref _textLaunchQuestion, value ); }
        }
        public string BBackToQuestion
        {
            get { return _bbstop; }
            set { SetProperty(ref _bbstop, value ); }
        }
        public string TextResponseGridTouch
        {
            get { return _tresponseGrid; }
            set { SetProperty(ref _tresponseGrid, value ); }
        }
        public string TextAllowChangeTouch
        {
            get { return _textAllowChange; }
            set { SetProperty(ref _textAllowChange, value ); }
        }
        public string BShowReports
        {
            get { return _bshowReports; }
            set { SetProperty(ref _bshowReports, value ); }
        }

        private bool _isPausedTouch;
        public bool IsPausedTouch
        {
            get
            {
                return _isPausedTouch;
            }
            set
            {
                SetProperty(ref _isPausedTouch, value);
            }
        }
        private bool _changeAnswer;
        /// <summary>
        /// The setter pushes the value to three places: the global DomainConfig flag, the current
        /// question's definition and the devices through vPadManager. It does this on every
        /// assignment, even when the value is unchanged, and it needs a current question to exist.
        /// </summary>
        public bool ChangeAnswerTouch
        {
            get { return _changeAnswer; }
            set
            {
                SetProperty(ref _changeAnswer, value);
                DomainConfig.AllowChangeAnswer = ChangeAnswerTouch;
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.getQuestionDefinition().AllowChangeAnswer = ChangeAnswerTouch;
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().vPadManager.sendMultipleChancesChanged(DomainConfig.AllowChangeAnswer);
            }
        }
        private string _timeQuestionTouch;
        public string TimeQuestionTouch
        {
            get
            {
                return _timeQuestionTouch;
            }
            set
            {
                SetProperty(ref _timeQuestionTouch, value);
            }
        }
        /// <summary>
        /// Switches the session subscriptions on or off depending on which window event arrives.
        /// Other events change nothing.
        /// </summary>
        public void HandleEventWindowOpenTouchModeMessage(EventWindowOpenTouchModeMessage msg)
        {
            if (msg.Event == EventWindows.QuestionLaunchPage)
            {
                EnableHandlers();
            }
            if (msg.Event == EventWindows.Open)
            {
                DisableHandlers();
            }
        }
        /// <summary>
        /// Reacts to countdown ticks only while the session is voting and the screen is not paused,
        /// so an open confirmation popup freezes the shown time.
        /// </summary>
        public void HandleQuestionStatsUpdateMessage(QuestionStatsUpdateMessage msg)
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            if (session.Status == FlowSessionStatus.Voting)
            {
                if (IsPausedTouch)
                {
                    return;
                }

                questiontime = msg.launchTime;
                FormatCount();

                // When time reaches zero, the question ends immediately if every participant has
                // answered or the definition has AutoFinish. For example, 12 participants with 12
                // responses ends it, and so does 12 with 5 responses under AutoFinish.
                if ((questiontime.TotalSeconds == 0 && session.Participants.Count == msg.question.GetResponsesOfParticipants()) || (questiontime.TotalSeconds == 0 && msg.question.getQuestionDefinition().AutoFinish))
                {
                       
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().QuestionEndMessage(msg.question,false);
                    IsPausedTouch = false;
                }
                // This check runs only when the question was not ended above, so it opens the
                // confirmation dialog for a question that is still running.
                else if ((questiontime.TotalSeconds == 0 && session.Participants.Count != msg.question.GetResponsesOfParticipants()))
                {
                    IsPausedTouch = true;
                    AskForConfirmation();
                    TimeQuestionTouch = String.Empty;
                }
            }
        }
        /// <summary>
        /// A question arriving while one is running opens the end-voting confirmation. Prepare is
        /// stored so that, once the user accepts, EndQuestionTouch stays on this page instead of
        /// going home.
        /// </summary>
        public void HandleReciveNewQuestionFromPPT(ReciveNewQuestionFromPPT msg){
            if (msg.Question != null)
            {
                AskForConfirmation();
                IsPausedTouch = true;
                TimeQuestionTouch = String.Empty;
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
        /// Goes through EndQuestionTouch, so a request against a running, unpaused question first
        /// asks for confirmation instead of ending it directly.
        /// </summary>
        public void HandleExternalStopQuestionRequestMessage(ExternalStopQuestionRequestMessage msg)
        {

            EndQuestionTouch();
        }
        /// <summary>
        /// Only broadcasts the request. Whatever owns the countdown adds the time, and the new
        /// value comes back through a stats update.
        /// </summary>
        public void AddTouch()
        {

            messageRouter.HandleMessage(new AddSecondsToCountMessage());
        }
        /// <summary>
        /// Does nothing outside voting. When not paused, it only pauses and opens the popup. When
        /// paused, meaning it was called from the popup's accept button, it ends the question,
        /// resets the progress display and clears the time.
        /// </summary>
        public void EndQuestionTouch()
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            if (session.Status == FlowSessionStatus.Voting)
            {
                if (IsPausedTouch)
                {
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().QuestionEndMessage(null,false);
                    PercentStudents = 0;
                    PercentStudentsBarTouch = "0%";
                    RaisePropertyChanged("PercentStudentsBarTouch");
                    RaisePropertyChanged("PercentStudents");
                    IsPausedTouch = false;
                    TimeQuestionTouch = String.Empty;
                    // A pending prepared question keeps the user here for the next launch.
                    // Otherwise the page script navigates back to the touch home page.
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
                    IsPausedTouch = true;
                   AskForConfirmation();
                }
            }
        }
        public void ResponseGridTouch()
        {
            messageRouter.HandleMessage(new EventWindowsResponseGridMessage(){Event =EventWindows.QuestionLaunchPage});
        }
        public void QuestionStatisticsTouch()
        {
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage() { Event = EventWindows.QuestionLaunchPage });
        }
        /// <summary>
        /// Cancel path of the confirmation popup. It unpauses, restores the shown time, drops any
        /// prepared question and asks the countdown to restart.
        /// </summary>
        public void BacktoQestion()
        {
            IsPausedTouch = false;
            TimeQuestionTouch = counttime;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().prepareCurrentQuestion = null;
            prepareQuestionAlready = false;
            messageRouter.HandleMessage(new RestartCountDownQuestionMessage());
        }

        private void HandleBacktoQuestionLaunchPage(BacktoQuestionLaunchPage msg)
        {
            BacktoQuestionLaunchPage();
        }

        /// <summary>
        /// Navigation is done by calling a script function on the hosted page, not by a view-model
        /// message.
        /// </summary>
        private void BacktoQuestionLaunchPage()
        {
            ExecuteScriptFunction("gotoHomePageTouch", String.Empty);
        }

        /// <summary>
        /// IsPausedTouch is set before the popup opens so that the accept button's call to
        /// EndQuestionTouch takes the ending branch and does not reopen the popup.
        /// </summary>
        private void AskForConfirmation()
        {
            IsPausedTouch = true;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.CONFIRM;
            PopUpViewModel.ContentMessage = rm.GetString("qlvm_end_voting");
            PopUpViewModel.HeaderText = rm.GetString("qlvm_end_voting_title");
            PopUpViewModel.ClickAcceptButtonCallback = EndQuestionTouch;
            PopUpViewModel.ClickCancelButtonCallback = BacktoQestion;
            // The popup view model travels inside the stop-countdown message, so the countdown
            // halts at the same moment the confirmation is requested.
            messageRouter.HandleMessage(new StopQuestionCountDownMessage(){popUpViewModel = this.PopUpViewModel});

        }
        /// <summary>
        /// Renders questiontime as hh:mm:ss. The custom TimeSpan format drops the sign, so a minus
        /// is added for overtime: -5 seconds shows as "-00:00:05", unless the question has a
        /// MaxTime of zero.
        /// </summary>
        public void FormatCount()
        {
            // Writes the backing field directly and raises the change by hand, skipping the
            // property setter.
            _timeQuestionTouch =(questiontime < TimeSpan.Zero && !questionWhitTime0Touch ? "-" : String.Empty) + questiontime.ToString(@"hh\:mm\:ss");
            RaisePropertyChanged("TimeQuestionTouch");

        }

        public void HandleMinimiceMainMessage(MinimiceMainMessage msg)
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            // The status arrives as text and is compared with the Voting enum name, so the
            // remaining time and last question are forwarded only while voting.
            if (msg.aplicationStatus.CompareTo(FlowSessionStatus.Voting.ToString()) == 0)
            {
                messageRouter.HandleMessage(new SetTimeExtendMinimiceMessage()
                {
                    time = questiontime,
                    question = (FlowQuestion)session.GetLastQuestion()
                });
            }
        }

        /// <summary>
        /// Restoring the window recomputes progress, since responses may have arrived while it was
        /// minimized.
        /// </summary>
        public void HandleDesMinimiceMainMessage(DesMinimiceMainMessage msg)
        {
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowSessionStatus.Voting)
            {
                calculateStudentProgress();
            }
        }

        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// When remote devices are enabled, the three action labels get the suffixes " (1)", " (2)"
        /// and " (3)". The other labels are plain localized text.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            BStop = rm.GetString("qlvm_end_voting_question") + (FlowBaseConfig.RemoteDeviceEnabled ? " (1)" : string.Empty);
            TextResponseGridTouch = rm.GetString("qlvm_open_response_grid") + (FlowBaseConfig.RemoteDeviceEnabled ? " (2)" : string.Empty);
            BShowReports = rm.GetString("qlvm_open_question_statistics") + (FlowBaseConfig.RemoteDeviceEnabled ? " (3)" : string.Empty);
            TextAllowChangeTouch = rm.GetString("qlvm_allow_change_answer");
            BBackToQuestion = rm.GetString("qlvm_b_back_question");
            TextLaunchQuestionTouch = rm.GetString("qlvm_b_start_question");  
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {

        }

        public override void Close()
        {
            
        }

        private int percentStudents=0;
        public int PercentStudents
        {
            get { return percentStudents; }
            set { SetProperty(ref percentStudents, value); }
        }

        private string percentStudentsBar = "0%";
        public string PercentStudentsBarTouch
        {
            get { return percentStudentsBar; }
            set { SetProperty(ref percentStudentsBar, value); }
        }

        /// <summary>
        /// Computes the percentage with integer division, which rounds down. For example, 7
        /// responses from 9 participants gives 700 / 9 = 77, shown as "77%". The zero check avoids
        /// dividing by zero when nobody has joined.
        /// </summary>
        private void calculateStudentProgress()
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            if (session.Status != FlowSessionStatus.Voting)
                return;
            int responsesOfParticipants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.GetResponsesOfParticipants();
            int participants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipants();
            if (responsesOfParticipants == 0 || participants == 0)
            {
                percentStudents = 0;
            }
            else
            {
                percentStudents = (responsesOfParticipants * 100) / participants;
            }

            // Both backing fields are written directly, so the two change notifications below are
            // what update the view.
            percentStudentsBar = percentStudents + "%";

            RaisePropertyChanged("PercentStudentsBarTouch");
            RaisePropertyChanged("PercentStudents");
        }
        public void HandleParticipantJoinsMessage(ParticipantJoinsMessage msg)
        {
            calculateStudentProgress();
        }
        public void HandleResponseReceivedMessage(ResponseReceivedMessage msg)
        {
            calculateStudentProgress();
        }
        public void HandleCommentReceivedMessage(CommentReceivedMessage msg)
        {
            FlowQuestion question = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion;
            FlowParticipant p = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetParticipantByDeviceId(msg.DeviceId);
            // Comments count as progress only for short-answer questions sent from devices whose
            // type is not Other. The participant lookup must succeed for this check to run.
            if (question != null && question.getQuestionDefinition().QuestionType == QuestionType.ShortAnswer && p.FlowDevice.DeviceInfo.Type != FlowDeviceType.Other)
            {
                calculateStudentProgress();
            }
        }
        /// <summary>
        /// Resets the pause state and progress, then loads the full MaxTime into the countdown
        /// display before any tick arrives.
        /// </summary>
        public void HandleQuestionStartMessage(QuestionStartMessage msg)
        {
            IsPausedTouch = false;
            PercentStudents = 0;
            PercentStudentsBarTouch = "0%";
            RaisePropertyChanged("PercentStudents");
            RaisePropertyChanged("PercentStudentsBarTouch");
            questiontime = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.getQuestionDefinition().MaxTime;
            FormatCount();
            // Assigns only when the global flag and the switch disagree. This avoids the setter's
            // device broadcast when they already match.
            if(DomainConfig.AllowChangeAnswer == true && ChangeAnswerTouch == false || DomainConfig.AllowChangeAnswer == false && ChangeAnswerTouch == true){
                ChangeAnswerTouch = DomainConfig.AllowChangeAnswer;
            }
            calculateStudentProgress();
            // Zero MaxTime marks an untimed question, which turns off the minus sign in
            // FormatCount.
            if (msg.question.getQuestionDefinition().MaxTime.TotalSeconds == 0)
            {
                questionWhitTime0Touch = true;
            }
        }
        public void HandleQuestionSendAllDevicesMessage(QuestionSendAllDevicesMessage msg)
        {
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowSessionStatus.Voting)
            {
                calculateStudentProgress();
            }
        }

        private PopUpViewModel _popUpViewModel;

        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty(ref _popUpViewModel, value); }
        }

        private bool _showAlert;

        public bool ShowAlert
        {
            get { return _showAlert; }
            set { SetProperty(ref _showAlert, value); }
        }
        
    }
}
