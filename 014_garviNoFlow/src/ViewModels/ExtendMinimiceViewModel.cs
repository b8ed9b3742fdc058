/*
 * Shows a question timer and the share of participants who have answered, fed by messages from the
 * router and by the SessionController resolved from ApplicationContainer on each use. The
 * constructor subscribes only to MinimiceMainMessage and DesMinimiceMainMessage. A
 * MinimiceMainMessage calls EnableHandlers to add the stats, response, participant and
 * question-end handlers; if the session is voting, it also reads the current time and response
 * count at once. A DesMinimiceMainMessage removes those handlers again and resets the display. The
 * Visible flag records whether the extra handlers are currently registered.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using System;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils;
using FlowDomain;

namespace garviNo.Flow.ViewModels
{
    public class ExtendMinimiceViewModel : FlowViewModel
    {
        /// <summary>
        /// Scratch buffer for FormatCount; only TimeQuestion is exposed to the view.
        /// </summary>
        private string _counttime = string.Empty;
        /// <summary>
        /// Last time span shown, taken from SessionController.questiontime or
        /// QuestionStatsUpdateMessage.launchTime.
        /// </summary>
        private System.TimeSpan _questiontime;

        private string _timeQuestion;

        private int _percentStudents;

        private string _percentStudentsBar = "0%";

        /// <summary>
        /// The minimize and restore handlers stay registered for the object's lifetime. The initial
        /// calculation fills the percentage if a vote is already running when the view model is
        /// created.
        /// </summary>
        public ExtendMinimiceViewModel()
        {
            messageRouter.AddHandler<DesMinimiceMainMessage>(HandleDesMinimiceMainMessage);
            messageRouter.AddHandler<MinimiceMainMessage>(HandleMinimiceMainMessage);

            CalculateStudentProgress();
        }

        public string TimeQuestion
        {
            get
            {
                return _timeQuestion;

            }
            set
            {
                SetProperty("TimeQuestion", ref _timeQuestion, value);
            }
        }


        public int PercentStudents
        {
            get { return _percentStudents; }
            set { SetProperty("PercentStudents", ref _percentStudents, value); }
        }

        public string PercentStudentsBar
        {
            get { return _percentStudentsBar; }
            set { SetProperty("PercentStudentsBar", ref _percentStudentsBar, value); }
        }

        /// <summary>
        /// Visible doubles as the subscription flag, so returning early stops a second
        /// MinimiceMainMessage from registering each handler twice.
        /// </summary>
        public void EnableHandlers()
        {
            if (Visible)
            {
                return;
            }
            messageRouter.AddHandler<QuestionStatsUpdateMessage>(HandleQuestionStatsUpdateMessage);
            messageRouter.AddHandler<ResponseReceivedMessage>(HandleResponseReceivedMessage);
            messageRouter.AddHandler<ParticipantJoinsMessage>(HandleParticipantJoinsMessage);
            messageRouter.AddHandler<ParticipantLeavesMessage>(HandleParticipantLeavesMessage);
            messageRouter.AddHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            Visible = true;
        }

        /// <summary>
        /// Removes the handlers without checking Visible, so calling it when nothing is registered
        /// still clears the flag.
        /// </summary>
        public void DisableHandlers()
        {
            messageRouter.RemoveHandler<QuestionStatsUpdateMessage>(HandleQuestionStatsUpdateMessage);
            messageRouter.RemoveHandler<ResponseReceivedMessage>(HandleResponseReceivedMessage);
            messageRouter.RemoveHandler<ParticipantJoinsMessage>(HandleParticipantJoinsMessage);
            messageRouter.RemoveHandler<ParticipantLeavesMessage>(HandleParticipantLeavesMessage);
            messageRouter.RemoveHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            Visible = false;
        }

		/// <summary>
		/// Only posts AddSecondsToCountMessage; whichever handler receives it changes the count,
		/// and the new time arrives back through QuestionStatsUpdateMessage.
		/// </summary>
		public void Add()
        {
            messageRouter.HandleMessage(new AddSecondsToCountMessage());
        }

		/// <summary>
		/// Leaves both values unchanged unless the session is voting. Otherwise it writes the
		/// fields directly and then raises both change notifications itself.
		/// </summary>
		private void CalculateStudentProgress()
        {
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status != FlowSessionStatus.Voting)
            {
                return;
            }

            int receivedResponses = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.StudentResponses.Count;
            int numParticipants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipants();

            // Guards the division against zero participants; zero responses simply short-circuits
            // to 0.
            if (receivedResponses == 0 || numParticipants == 0)
            {
                _percentStudents = 0;
            }
            else
            {
                // Integer division truncates: 2 responses from 3 participants gives 200 / 3 = 66,
                // shown as "66%".
                _percentStudents = (receivedResponses * 100) / numParticipants;

            }

            _percentStudentsBar = _percentStudents + "%";
            RaisePropertyChanged("PercentStudentsBar");
            RaisePropertyChanged("PercentStudents");
        }

        /// <summary>
        /// Pads each of the hours, minutes and seconds components to two digits when its magnitude
        /// is below 10. The branches cover each combination of which parts need padding, so 1 h 5
        /// min 30 s becomes "01:05:30".
        /// </summary>
        public void FormatCount()
        {
            if (Math.Abs(_questiontime.Hours) < 10 && Math.Abs(_questiontime.Minutes) < 10 && Math.Abs(_questiontime.Seconds) < 10)
            {
                _counttime = "0" + _questiontime.Hours.ToString() + ":0" + _questiontime.Minutes.ToString() + ":0" +
                             _questiontime.Seconds.ToString();
            }
            else if (Math.Abs(_questiontime.Minutes) < 10 && Math.Abs(_questiontime.Seconds) < 10)
            {
                _counttime = _questiontime.Hours.ToString() + ":0" + _questiontime.Minutes.ToString() + ":0" +
                             _questiontime.Seconds.ToString();
            }
            else if (Math.Abs(_questiontime.Hours) < 10 && Math.Abs(_questiontime.Minutes) < 10)
            {
                _counttime = "0" + _questiontime.Hours.ToString() + ":0" + _questiontime.Minutes.ToString() + ":" +
                             _questiontime.Seconds.ToString();
            }
            else if (Math.Abs(_questiontime.Hours) < 10 && Math.Abs(_questiontime.Seconds) < 10)
            {
                _counttime = "0" + _questiontime.Hours.ToString() + ":" + _questiontime.Minutes.ToString() + ":0" +
                             _questiontime.Seconds.ToString();
            }
            else if (Math.Abs(_questiontime.Seconds) < 10)
            {
                _counttime = _questiontime.Hours.ToString() + ":" + _questiontime.Minutes.ToString() + ":0" +
                             _questiontime.Seconds.ToString();
            }
            else if (Math.Abs(_questiontime.Minutes) < 10)
            {
                _counttime = _questiontime.Hours.ToString() + ":0" + _questiontime.Minutes.ToString() + ":" +
                             _questiontime.Seconds.ToString();
            }
            else if (Math.Abs(_questiontime.Hours) < 10)
            {
                _counttime = "0" + _questiontime.Hours.ToString() + ":" + _questiontime.Minutes.ToString() + ":" +
                             _questiontime.Seconds.ToString();
            }
            else
            {
                _counttime = _questiontime.Hours.ToString() + ":" + _questiontime.Minutes.ToString() + ":" +
                             _questiontime.Seconds.ToString();
            }

            // A negative span gives negative components, so the sign ends up inside the text.
            // Minus five seconds first becomes "00:00:0-5". All minus signs are then stripped, and
            // one is put in front, giving "-00:00:05".
            if (_counttime.Contains("-"))
            {
                _counttime = _counttime.Replace("-", string.Empty);
                TimeQuestion = "-" + _counttime;
            }
            else {
                TimeQuestion = _counttime;
            }
            
        }

		/// <summary>
		/// The voting check keeps the timer and percentage from loading when no vote is running.
		/// The handlers are enabled either way.
		/// </summary>
		public void HandleMinimiceMainMessage(MinimiceMainMessage msg)
        {
            EnableHandlers();
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowSessionStatus.Voting)
            {
                CalculateStudentProgress();
                _questiontime = ApplicationContainer.Instance.ResolveConcrete<SessionController>().questiontime;
                FormatCount();
            }
        }

		private void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            // Going through the setters already notifies the view, so the two explicit
            // notifications that follow repeat them.
            PercentStudents = 0;
            PercentStudentsBar = "0%";
            RaisePropertyChanged("PercentStudentsBar");
            RaisePropertyChanged("PercentStudents");
        }

		private void HandleDesMinimiceMainMessage(DesMinimiceMainMessage msg)
        {
            // TimeQuestion and the bar text are reset here, while PercentStudents keeps its last
            // value.
            DisableHandlers();
            TimeQuestion = "00:00:00";
            PercentStudentsBar = "0%";
        }

		private void HandleQuestionStatsUpdateMessage(QuestionStatsUpdateMessage msg)
        {
            // Takes the time straight from the message rather than from SessionController.
            _questiontime = msg.launchTime;
            FormatCount();
        }

		public void HandleParticipantJoinsMessage(ParticipantJoinsMessage msg)
        {
            CalculateStudentProgress();
        }

        public void HandleParticipantLeavesMessage(ParticipantLeavesMessage msg)
        {
            
        }

		public void HandleResponseReceivedMessage(ResponseReceivedMessage msg)
        {
            CalculateStudentProgress();
        }

		public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

		public override void ChangeStringsLocalization(bool silentChange = false)
        {

        }

		public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            return;
        }

		public override void Close()
        {
            return;
        }

        public void ResponseGrid()
        {
            // Only asks, through the router, for the response grid window to open.
            messageRouter.HandleMessage(new EventWindowsResponseGridMessage { Event = EventWindows.Open });
        }

        public void QuestionStatistics()
        {
            // Only asks, through the router, for the question statistics window to open.
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage() { Event = EventWindows.Open });
        }
    }
}
