/*
 * Holds the values shown on the instructor's question tab and records whether any of them changed.
 * Each property with a backing field compares the new value with the stored one and sets
 * HasChanged only on a real change, so writing an unchanged value leaves the flag as it was.
 * HasChanged is never cleared by this class; it stays true until a caller sets it to false. The
 * auto-properties near the top bypass this tracking.
 */
namespace Lightwave.Core.Views
{
    using System;

    /// <summary>
    /// Represents the state of the question tab in the 
    /// instructor application
    /// </summary>
    public class QuestionTabViewState
    {
        #region Variables

        /// <summary>
        /// Backing fields for the change-tracked properties; only the matching setters update
        /// HasChanged.
        /// </summary>
        private string title;
        private bool showTag;
        private bool letterEnabled;
        private bool gradeFormat;
        private QuestionTypes questionType;
        private QuestionState questionState;
        private int answerSet;
        private int totalUniqueVotes;
        private int totalCorrect;
        private int totalIncorrect;
        private bool questionTypeEnabled;
        private bool answerEnabled;
        private bool timerEnabled;
        /// <summary>
        /// The only field that starts true; every other flag starts false and every count starts at
        /// zero.
        /// </summary>
        private bool startStopEnabled = true;
        private bool newRedoEnabled;
        private bool nextEnabled;
        private bool previousEnabled;
        private bool recalculateEnabled;
               
        #endregion

        #region Lifecycle

        /// <summary>
        /// Initializes a new instance of the QuestionTabViewState class.
        /// </summary>
        public QuestionTabViewState()
        {
            // The three text answers start as empty strings rather than null; Title has no initial
            // value and stays null until set.
            this.NumericCorrect = "";
            this.MarginOfError = "";
            this.ShortAnswerCorrect = "";
        }

        #endregion

        /// <summary>
        /// These auto-properties, HasChanged included, do not set HasChanged when written.
        /// </summary>
        public bool NewQuestion { get; set; }
        public string NumericCorrect { get; set; }
        public string MarginOfError { get; set; }
        public string ShortAnswerCorrect { get; set; }
        /// <summary>
        /// Every tracked setter sets this to true on a real change; nothing here resets it.
        /// </summary>
        public bool HasChanged { get; set; }      

        public QuestionKinds QuestionKind 
        { get; set; }

        public string Topic
        { get; set; }

        public string Difficulty
        { get; set; }

        public string LearningObjective
        { get; set; }

        public string MultiMediaLink {get; set;}

        public Guid StandardId {get; set;}

        /// <summary>
        /// Strings compare by value, so assigning an equal string marks no change, while null to ""
        /// counts as one.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.HasChanged = true;
                }
            }
        }

        public bool ShowTag
        {
            get { return this.showTag; }
            set
            {
                if (this.showTag != value)
                {
                    this.showTag = value;
                    this.HasChanged = true;
                }
            }
        }

        public bool LetterEnabled
        {
            get { return this.letterEnabled; }
            set
            {
                if (this.letterEnabled != value)
                {
                    this.letterEnabled = value;
                    this.HasChanged = true;
                }
            }
        }

        public bool GradeFormat
        {
            get { return this.gradeFormat; }
            set
            {
                if (this.gradeFormat != value)
                {
                    this.gradeFormat = value;
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Switching to another type and back marks a change each time, and HasChanged stays true
        /// afterwards.
        /// </summary>
        public QuestionTypes QuestionType
        {
            get { return this.questionType; }
            set
            {
                if (this.questionType != value)
                {
                    this.questionType = value;
                    this.HasChanged = true;
                }
            }
        }

        public QuestionState QuestionState
        {
            get { return this.questionState; }
            set
            {
                if (this.questionState != value)
                {
                    this.questionState = value;
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Writing 12 when 12 is stored leaves HasChanged as it was; writing 13 sets it.
        /// </summary>
        public int AnswerSet
        {
            get { return this.answerSet; }
            set
            {
                if (this.answerSet != value)
                {
                    this.answerSet = value;
                    this.HasChanged = true;
                }
            }
        }

        public int TotalUniqueVotes
        {
            get { return this.totalUniqueVotes; }
            set
            {
                if (this.totalUniqueVotes != value)
                {
                    this.totalUniqueVotes = value;
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// The correct and incorrect counts are tracked separately; neither is derived from
        /// TotalUniqueVotes here.
        /// </summary>
        public int TotalCorrect
        {
            get { return this.totalCorrect; }
            set
            {
                if (this.totalCorrect != value)
                {
                    this.totalCorrect = value;
                    this.HasChanged = true;
                }
            }
        }

        public int TotalIncorrect
        {
            get { return this.totalIncorrect; }
            set
            {
                if (this.totalIncorrect != value)
                {
                    this.totalIncorrect = value;
                    this.HasChanged = true;
                }
            }
        }

        public bool QuestionTypeEnabled
        {
            get { return this.questionTypeEnabled; }
            set
            {
                if (this.questionTypeEnabled != value)
                {
                    this.questionTypeEnabled = value;
                    this.HasChanged = true;
                }
            }
        }

        public bool AnswerEnabled
        {
            get { return this.answerEnabled; }
            set
            {
                if (this.answerEnabled != value)
                {
                    this.answerEnabled = value;
                    this.HasChanged = true;
                }
            }
        }

        public bool TimerEnabled
        {
            get { return this.timerEnabled; }
            set
            {
                if (this.timerEnabled != value)
                {
                    this.timerEnabled = value;
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Because the field starts true, a first write of true marks no change, whereas for the
        /// other flags a first write of true does.
        /// </summary>
        public bool StartStopEnabled
        {
            get
            {
                return this.startStopEnabled;
            }
            set
            {
                if (this.startStopEnabled != value)
                {
                    this.startStopEnabled = value;
                    this.HasChanged = true;
                }
            }
        }

        public bool NewRedoEnabled
        {
            get { return this.newRedoEnabled; }
            set
            {
                if (this.newRedoEnabled != value)
                {
                    this.newRedoEnabled = value;
                    this.HasChanged = true;
                }
            }
        }

        public bool NextEnabled
        {
            get { return this.nextEnabled; }
            set
            {
                if (this.nextEnabled != value)
                {
                    this.nextEnabled = value;
                    this.HasChanged = true;
                }
            }
        }

        public bool PreviousEnabled
        {
            get { return this.previousEnabled; }
            set
            {
                if (this.previousEnabled != value)
                {
                    this.previousEnabled = value;
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Tracked the same way as the other enable flags.
        /// </summary>
        public bool RecalculateEnabled
        {
            get { return this.recalculateEnabled; }
            set
            {
                if (this.recalculateEnabled != value)
                {
                    this.recalculateEnabled = value;
                    this.HasChanged = true;
                }
            }
        }

        /// <summary>
        /// Formats the 18 change-tracked values on two lines split by a newline. The
        /// auto-properties, including HasChanged, are left out, and a null Title shows as empty
        /// brackets.
        /// </summary>
        public override string ToString()
        {
            return String.Format(
                "Title [{0}] ShowTag [{1}] Letter [{2}] GradeFormat [{3}] QuestionType [{4}] QuestionState [{5}] AnswerSet [{6}] TotalUniqueVotes [{7}] TotalCorrect [{8}] TotalIncorrect [{9}] \n" +
                "QuestionTypeEnabled [{10}] AnswerEnabled [{11}] TimerEnabled [{12}] StartStopEnabled [{13}] NewRedoEnabled [{14}] NextEnabled [{15}] PreviousEnabled [{16}] RecalculateEnabled [{17}]",
                this.Title,
                this.ShowTag,
                this.LetterEnabled,
                this.GradeFormat,
                this.QuestionType,
                this.QuestionState,
                this.AnswerSet,
                this.TotalUniqueVotes,
                this.TotalCorrect,
                this.TotalIncorrect,
                this.QuestionTypeEnabled,
                this.AnswerEnabled,
                this.TimerEnabled,
                this.StartStopEnabled,
                this.NewRedoEnabled,
                this.NextEnabled,
                this.PreviousEnabled,
                this.RecalculateEnabled);
        }
    }
}
