using System;
using garviNo.Device.DeviceMessages;

namespace Lightwave.Core.Views
{
    /// <summary>
    /// Represents the current ui state of a QuestionZonePresenterBase's view
    /// </summary>
    public class QuestionZoneViewState
    {
        private QuestionMode mode;
        private bool showTimer;
        private bool showGrid;
        private int timer;
        private bool questionTimerEnabled;
        private bool showChart;
        private bool showCorrectAnswer;

        /// <summary>
        /// When the timer is updated we only update the text this needed because updating the view forces a flash on students' devices
        /// </summary>
        public bool ShouldUpdateTextOnly { get; set; }

        /// <summary>
        /// Has this view changed from its initial setup
        /// Without further details on what has changed
        /// </summary>
        public bool HasChanged { get; set; }

        /// <summary>
        /// Gets or sets the state of the Mode within the UI.
        /// </summary>
        /// <value>
        /// The state of the Mode within the UI.
        /// </value>
        public QuestionMode Mode
        {
            get { return mode; }
            set
            {
                if (mode != value)
                {
                    mode = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility state of the Timer within the UI.
        /// </summary>
        /// <value>
        /// The visibility state of the Timer within the UI.
        /// </value>
        public bool ShowTimer
        {
            get { return showTimer; }
            set
            {
                if (showTimer != value)
                {
                    showTimer = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility state of the Grid within the UI.
        /// </summary>
        /// <value>
        /// The visibility state of the Grid within the UI.
        /// </value>
        public bool ShowGrid
        {
            get { return showGrid; }
            set
            {
                if (showGrid != value)
                {
                    showGrid = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of the Timer within the UI.
        /// </summary>
        /// <value>
        /// The state of the Timer within the UI.
        /// </value>
        public int Timer
        {
            get { return timer; }
            set
            {
                if (timer != value)
                {
                    timer = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the enabled state of the QuestionTimer within the UI.
        /// </summary>
        /// <value>
        /// The enabled state of the QuestionTimer within the UI.
        /// </value>
        public bool QuestionTimerEnabled
        {
            get { return questionTimerEnabled; }
            set
            {
                if (questionTimerEnabled != value)
                {
                    questionTimerEnabled = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of the active tab within the UI.
        /// </summary>
        /// <value>
        /// The active tab state of the UI.
        /// </value>
        public QuestionTabViewState TabViewState { get; set; }


        /// <summary>
        /// Gets or sets the visibility state of the Response Distribution Chart within the UI.
        /// </summary>
        /// <value>
        /// The visibility state of the Response Distribution Chart within the UI.
        /// </value>
        public bool ShowChart
        {
            get { return showChart; }
            set
            {
                if (showChart != value)
                {
                    showChart = value;
                    HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Like the other properties, sets HasChanged only on a real change.
        /// </summary>
        public bool ShowCorrectAnswer
        {
            get
            {
                return showCorrectAnswer;
            }
            
            set
            {
                if (showCorrectAnswer != value)
                {
                    showCorrectAnswer = value;
                    HasChanged = true;
                }
            }
        }

        public override string ToString()
        {
            var basic = String.Format(
                "Mode [{0}] ShowTimer [{1}] ShowGrid [{2}] Timer [{3}] QuestionTimerEnabled [{4}] ShowChart [{5}] ShowCorrectAnswer [{6}]",
                Mode,
                ShowTimer,
                ShowGrid,
                Timer,
                QuestionTimerEnabled,
                ShowChart,
                ShowCorrectAnswer);

            // The tab state is optional here, so the string is appended only when it is present.
            if (TabViewState != null)
            {
                basic += TabViewState.ToString();
            }
            return basic;
        }

        /// <summary>
        /// Reads TabViewState without a null check, so the state must have a tab state before it is
        /// sent. Enum fields are narrowed to a byte each.
        /// </summary>
        public static QuestionZoneViewStateDeviceMessage CreateDeviceMessage(QuestionZoneViewState state)
        {
            var msg = new QuestionZoneViewStateDeviceMessage()
                          {
                              AnswerEnabled = state.TabViewState.AnswerEnabled,
                              AnswerSet = state.TabViewState.AnswerSet,
                              GradeFormat = state.TabViewState.GradeFormat,
                              NumericCorrect = state.TabViewState.NumericCorrect,
                              MarginOfError = state.TabViewState.MarginOfError,
                              LetterEnabled = state.TabViewState.LetterEnabled,
                              Mode = (byte) state.Mode,
                              NewRedoEnabled = state.TabViewState.NewRedoEnabled,
                              NextEnabled = state.TabViewState.NextEnabled,
                              PreviousEnabled = state.TabViewState.PreviousEnabled,
                              QuestionState = (byte) state.TabViewState.QuestionState,
                              QuestionTimerEnabled = state.QuestionTimerEnabled,
                              QuestionType = (byte) state.TabViewState.QuestionType,
                              QuestionTypeEnabled = state.TabViewState.QuestionTypeEnabled,
                              RecalculateEnabled = state.TabViewState.RecalculateEnabled,
                              ShowGrid = state.ShowGrid,
                              ShowTag = state.TabViewState.ShowTag,
                              ShowTimer = state.ShowTimer,
                              StartStopEnabled = state.TabViewState.StartStopEnabled,
                              Timer = state.Timer,
                              TimerEnabled = state.TabViewState.TimerEnabled,
                              Title = state.TabViewState.Title,
                              TotalCorrect = state.TabViewState.TotalCorrect,
                              TotalIncorrect = state.TabViewState.TotalIncorrect,
                              TotalUniqueVotes = state.TabViewState.TotalUniqueVotes,
                              ShowChart = state.showChart,
                              ShowCorrectAnswer = state.showCorrectAnswer,
                              ShortAnswerCorrect = state.TabViewState.ShortAnswerCorrect
                          };

            return msg;
        }

        /// <summary>
        /// Always creates a fresh TabViewState, so a state built from a message can be passed back
        /// to CreateDeviceMessage.
        /// </summary>
        public static QuestionZoneViewState CreateState(QuestionZoneViewStateDeviceMessage msg)
        {
            var state = new QuestionZoneViewState();
            state.TabViewState = new QuestionTabViewState();

            state.TabViewState.AnswerEnabled = msg.AnswerEnabled;
            state.TabViewState.AnswerSet = msg.AnswerSet;
            state.TabViewState.GradeFormat = msg.GradeFormat;
            state.TabViewState.NumericCorrect = msg.NumericCorrect;
            state.TabViewState.MarginOfError = msg.MarginOfError;
            state.TabViewState.LetterEnabled = msg.LetterEnabled;
            state.Mode = (QuestionMode) msg.Mode;
            state.TabViewState.NewRedoEnabled = msg.NewRedoEnabled;
            state.TabViewState.NextEnabled = msg.NextEnabled;
            state.TabViewState.PreviousEnabled = msg.PreviousEnabled;
            state.TabViewState.QuestionState = (QuestionState) msg.QuestionState;
            state.QuestionTimerEnabled = msg.QuestionTimerEnabled;
            state.TabViewState.QuestionType = (QuestionTypes) msg.QuestionType;
            state.TabViewState.QuestionTypeEnabled = msg.QuestionTypeEnabled;
            state.TabViewState.RecalculateEnabled = msg.RecalculateEnabled;
            state.ShowGrid = msg.ShowGrid;
            state.TabViewState.ShowTag = msg.ShowTag;
            state.ShowTimer = msg.ShowTimer;
            state.TabViewState.StartStopEnabled = msg.StartStopEnabled;
            state.Timer = msg.Timer;
            state.TabViewState.TimerEnabled = msg.TimerEnabled;
            state.TabViewState.Title = msg.Title;
            state.TabViewState.TotalCorrect = msg.TotalCorrect;
            state.TabViewState.TotalIncorrect = msg.TotalIncorrect;
            state.TabViewState.TotalUniqueVotes = msg.TotalUniqueVotes;
            // These two fields are written directly, so they never set HasChanged. The properties
            // assigned above still set it for any non-default value.
            state.showChart = msg.ShowChart;
            state.showCorrectAnswer = msg.ShowCorrectAnswer;
            state.TabViewState.ShortAnswerCorrect = msg.ShortAnswerCorrect;

            return state;
        }
    } // end class
} // end namespace
