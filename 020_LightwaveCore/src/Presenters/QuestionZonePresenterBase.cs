using System;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using Lightwave.Core.Views;

namespace Lightwave.Core.Presenters
{
    /// <summary>
    /// Presenter responsible for interacting with a Devices backend for QuestonZone instances
    /// </summary>
    public abstract class QuestionZonePresenterBase : PresenterBase
    {
        /// <summary>
        /// Occurs when a verbal or tagged question is started
        /// </summary>
        public event EventHandler QuestionStarted;

        /// <summary>
        /// Occurs when the question timer on the device has been reduced to 0.
        /// </summary>
        public event EventHandler TimeExpired;

        /// <summary>
        /// Gets or sets the options for a verbal question.
        /// </summary>
        /// <value>
        /// The Verbal question.
        /// </value>
        public VerbalQuestionOptions VerbalQuestionOptions { get; private set; }

        /// <summary>
        /// Gets or sets the QuestionZone view.
        /// </summary>
        /// <value>
        /// The QuestionZone view.
        /// </value>
        public IQuestionZoneView View { get; set; }

        /// <summary>
        /// ONLY used for CS teachers (not Round Robin)
        /// </summary>
        public IQuestionTimerSettingsView TimerSettingsView { get; set; }

        /// <summary>
        /// Gets or sets the settings for the on-screen timer.
        /// </summary>
        /// <value>
        /// The settings for the on-screen timer.
        /// </value>
        public QuestionTimerSettings TimerSettings { get; private set; }

        /// <summary>
        /// Gets or sets the state of the QuestionZone.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public QuestionZoneState State { get; protected set; }

        /// <summary>
        /// Selects the question type and answer format of a verbal question.
        /// </summary>
        /// <param name="questionType">The question type.</param>
        /// <param name="answerFormat">The answer format.</param>
        public abstract void SelectVerbalQuestionType(QuestionTypes questionType, AnswerFormat answerFormat);

        /// <summary>
        /// Sets the answer format of a verbal question.
        /// </summary>
        /// <param name="answerFormat">The answer format.</param>
        public abstract void SetVerbalAnswerFormat(AnswerFormat answerFormat);

        /// <summary>
        /// Selects or deselects a fixed answer of a verbal question.
        /// </summary>
        /// <param name="index">The index of the answer.</param>
        /// <param name="isSelected">if set to <c>true</c> the answer is selected.</param>
        public abstract void SelectVerbalFixedAnswer(int index, bool isSelected);

        /// <summary>
        /// Sets the numeric answer of a verbal question.
        /// </summary>
        /// <param name="answer">The answer.</param>
        /// <param name="marginOfError">The margin of error.</param>
        /// <param name="gradeFormatting">if set to <c>true</c> grade formatting is used.</param>
        public abstract void SetVerbalNumericAnswer(string answer, string marginOfError, bool gradeFormatting);

        /// <summary>
        /// Sets the short answer of a verbal question.
        /// </summary>
        /// <param name="answer">The answer.</param>
        public abstract void SetVerbalShortAnswerAnswer(string answer);

        /// <summary>
        /// Clears the answer of a verbal question.
        /// </summary>
        public abstract void ClearVerbalAnswer();

        /// <summary>
        /// Shows or hides the on-screen timer.
        /// </summary>
        /// <param name="isVisible">if set to <c>true</c> the timer is shown.</param>
        public abstract void DisplayOnScreenTimer(bool isVisible);

        /// <summary>
        /// Shows or hides the on-screen response grid.
        /// </summary>
        /// <param name="isVisible">if set to <c>true</c> the grid is shown.</param>
        public abstract void DisplayOnScreenResponseGrid(bool isVisible);

        /// <summary>
        /// Switches to the question tab of the given mode.
        /// </summary>
        /// <param name="mode">The question mode.</param>
        public abstract void SwitchToQuestionTab(QuestionMode mode);

        protected QuestionZonePresenterBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionZonePresenterBase"/> class.
        /// </summary>
        /// <param name="questionZoneView">A représentation of the QuestionZone view connected to this Presenter.</param>
        /// <param name="deviceMessenger">The device messenger used to communicate with devices (students)</param>
        protected QuestionZonePresenterBase(IQuestionZoneView questionZoneView, IDeviceTransceiver deviceMessenger)
            : base(deviceMessenger)
        {
            // Both constructors reach the same setup through Init. A presenter built with the
            // parameterless constructor has no view, options or timer settings until Init is
            // called.
            Init(questionZoneView, deviceMessenger);
        }

        /// <summary>
        /// Initializes the QuestionZonePresenter.
        /// </summary>
        /// <param name="questionZoneView">The question zone view.</param>
        /// <param name="deviceMessenger">The device messenger.</param>
        public void Init(IQuestionZoneView questionZoneView, IDeviceTransceiver deviceMessenger)
        {
            // Init can be called again. It replaces the view and messenger and resets the verbal
            // options and timer settings to new instances, so earlier settings are lost.
            View = questionZoneView;
            DeviceMessenger = deviceMessenger;
            VerbalQuestionOptions = new VerbalQuestionOptions();
            TimerSettings = new QuestionTimerSettings();
        }

        /// <summary>
        /// Navigates the zone to a sub page like OnScreenTimer. Can be overridden by any
        /// subclass wishing to support this operation.
        /// </summary>
        /// <param name="pageId">The pageId to navigate to.</param>
        public virtual void NavigateToSubPage(PageId pageId)
        {
        }

        /// <summary>
        /// Sets the question zone to the Start New Verbal Question state.
        /// </summary>
        public virtual void NewVerbalQuestion()
        {
            // A new verbal question only sets the state to Inactive. It does not reset the answer
            // options.
            State = QuestionZoneState.Inactive;
        }

        /// <summary>
        /// Starts a verbal question.
        /// </summary>
        public virtual void StartVerbalQuestion()
        {
            State = QuestionZoneState.VerbalQuestionActive;
            // The state is set before the event fires, so handlers see the active state.
            OnQuestionStarted(EventArgs.Empty);
        }

        /// <summary>
        /// Stops a verbal question.
        /// </summary>
        public virtual void StopVerbalQuestion()
        {
            // Stopping only pauses. No event is raised.
            State = QuestionZoneState.VerbalQuestionPaused;
        }

        /// <summary>
        /// Starts a tagged question.
        /// </summary>
        public virtual void StartTaggedQuestion()
        {
            State = QuestionZoneState.TaggedQuestionActive;
            // The state is set before QuestionStarted, as with verbal questions.
            OnQuestionStarted(EventArgs.Empty);
        }

        /// <summary>
        /// Stops a tagged question.
        /// </summary>
        public virtual void StopTaggedQuestion()
        {
            State = QuestionZoneState.TaggedQuestionPaused;
        }

        /// <summary>
        /// Redos a tagged question.
        /// </summary>
        public virtual void RedoTaggedQuestion()
        {
            // A redo makes the question active again without raising QuestionStarted. Only Start
            // raises it.
            State = QuestionZoneState.TaggedQuestionActive;
        }

        /// <summary>
        /// Starts an examview question.
        /// </summary>
        public virtual void StartExamViewQuestion()
        {
            State = QuestionZoneState.ExamViewQuestionActive;
            // ExamView start raises the same event as the verbal and tagged starts.
            OnQuestionStarted(EventArgs.Empty);
        }

        /// <summary>
        /// Stops an examview question.
        /// </summary>
        public virtual void StopExamViewQuestion()
        {
            State = QuestionZoneState.ExamViewQuestionPaused;
        }

        /// <summary>
        /// Redos an examview question.
        /// </summary>
        public virtual void RedoExamViewQuestion()
        {
            // As with tagged redo, no start event is raised here.
            State = QuestionZoneState.ExamViewQuestionActive;
        }

        /// <summary>
        /// Increments the duration value of the on-screen timer.
        /// </summary>
        public virtual void IncrementTimer()
        {
            // The range and step are handled by QuestionTimerSettings. This method adds no bounds.
            TimerSettings.Increment();
        }

        /// <summary>
        /// Decrements the duration value of the on-screen timer.
        /// </summary>
        public virtual void DecrementTimer()
        {
            TimerSettings.Decrement();
        }

        /// <summary>
        /// Enables the specified on-screen timer.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        public virtual void EnableTimer(bool isEnabled)
        {
            // Changes the setting only. Subclasses update the view.
            TimerSettings.Enabled = isEnabled;
        }

        /// <summary>
        /// Opens an ExamView file.
        /// </summary>
        public virtual void OpenExamViewFile()
        {
        }

        /// <summary>
        /// Navigates to next ExamView question.
        /// </summary>
        public virtual void NavigateToNextExamViewQuestion()
        {
        }

        /// <summary>
        /// Navigates to previous ExamView question.
        /// </summary>
        public virtual void NavigateToPreviousExamViewQuestion()
        {
        }

        /// <summary>
        /// Confirms the response pad firmware update.
        /// </summary>
        public virtual void ConfirmResponsePadFirmwareUpdate()
        {
        }

        /// <summary>
        /// Rejects the response pad firmware update.
        /// </summary>
        public virtual void RejectResponsePadFirmwareUpdate()
        {
        }

        /// <summary>
        /// Recalculates results for ExamView question.
        /// </summary>
        public virtual void RecalculateExamViewQuestion()
        {
        }

        /// <summary>
        /// Releases all resources used by this Presenter.
        /// </summary>
        public override void Dispose()
        {
            // Deactivate releases the messenger, then the view. The events keep their subscribers.
            Deactivate();

            base.Dispose();
        }

        /// <summary>
        /// Releases any resources used by the Presenter.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            View = null;
        }

        /// <summary>
        /// Handlers are invoked only when at least one is subscribed.
        /// </summary>
        protected virtual void OnQuestionStarted(EventArgs e)
        {
            if (QuestionStarted != null)
            {
                QuestionStarted(this, e);
            }
        }

        /// <summary>
        /// Subclasses call this when the device timer reaches zero. The base never raises it
        /// itself.
        /// </summary>
        protected virtual void OnTimeExpired(EventArgs e)
        {
            if (TimeExpired != null)
            {
                TimeExpired(this, e);
            }
        }
    }
}
