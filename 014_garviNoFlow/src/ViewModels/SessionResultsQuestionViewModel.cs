/*
 * Holds the display fields of one question in a session results list. Each property keeps its
 * value in a backing field and raises a change notification through SetProperty, so bindings
 * update when a caller assigns a value. The class itself computes nothing; callers fill every
 * field.
 */
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class SessionResultsQuestionViewModel : ViewModel
    {
        private string _questionTitle;
        private int _questionNumber;
        private int _position;
        /// <summary>
        /// Internal and external ids are separate strings, and nothing in this class links one to
        /// the other.
        /// </summary>
        private string _internalId;
        private string _externalId;
        /// <summary>
        /// QuestionAsked and QuestionSelected are independent flags; setting one leaves the other
        /// unchanged.
        /// </summary>
        private bool _questionAsked;
        private bool _questionSelected;
        /// <summary>
        /// The question type is kept as text here, not as the QuestionType enum used by the
        /// statistics view model.
        /// </summary>
        private string _questionType;
        /// <summary>
        /// The choice count, score, time and completion percentage are all held as text, so any
        /// number formatting has to happen before assignment.
        /// </summary>
        private string _questionNumChoices;
        private string _questionValue;
        private string _questionTime;
        private bool _readOnly=true;

        private string _questionContent;
        /// <summary>
        /// Each content type is a plain int stored next to its content string; this class does not
        /// check the value.
        /// </summary>
        private int _questionContentType;
        private string _questionExtContent;
        private int _questionExtContentType;
        private bool _showNumChoices;
        private string _percentCompleted;

        /// <summary>
        /// constructor
        /// </summary>
        public SessionResultsQuestionViewModel()
        {

        }

        //Getter andSetter
        public string QuestionTitle
        {
            get { return _questionTitle; }
            set { SetProperty("QuestionTitle", ref _questionTitle, value); }
        }
        public int QuestionNumber
        {
            get { return _questionNumber; }
            set { SetProperty("QuestionNumber", ref _questionNumber, value); }
        }
        public int Position
        {
            get { return _position; }
            set { SetProperty("Position", ref _position, value); }
        }
        public string InternalId
        {
            get { return _internalId; }
            set { SetProperty("InternalId", ref _internalId, value); }
        }
        public string ExternalId
        {
            get { return _externalId; }
            set { SetProperty("ExternalId", ref _externalId, value); }
        }
        public bool QuestionAsked
        {
            get { return _questionAsked; }
            set { SetProperty("QuestionAsked", ref _questionAsked, value); }
        }
        public bool QuestionSelected
        {
            get { return _questionSelected; }
            set { SetProperty("QuestionSelected", ref _questionSelected, value); }
        }
        public string QuestionType
        {
            get { return _questionType; }
            set { SetProperty("QuestionType", ref _questionType, value); }
        }
        public string QuestionNumChoices
        {
            get { return _questionNumChoices; }
            set { SetProperty("QuestionNumChoices", ref _questionNumChoices, value); }
        }
        public string QuestionValue
        {
            get { return _questionValue; }
            set { SetProperty("QuestionValue", ref _questionValue, value); }
        }
        public string QuestionTime
        {
            get { return _questionTime; }
            set { SetProperty("QuestionTime", ref _questionTime, value); }
        }
        public bool ReadOnly
        {
            get { return _questionAsked; }
            set { SetProperty("ReadOnly", ref _readOnly, value); }
        }
        public string QuestionContent
        {
            get { return _questionContent; }
            set { SetProperty("QuestionContent", ref _questionContent, value); }
        }
        public int QuestionContentType
        {
            get { return _questionContentType; }
            set { SetProperty("QuestionContentType", ref _questionContentType, value); }
        }
        public string QuestionExtContent
        {
            get { return _questionExtContent; }
            set { SetProperty("QuestionExtContent", ref _questionExtContent, value); }
        }
        public int QuestionExtContentType
        {
            get { return _questionExtContentType; }
            set { SetProperty("QuestionExtContentType", ref _questionExtContentType, value); }
        }

        /// <summary>
        /// Separate from QuestionNumChoices: assigning the choice count does not change this flag,
        /// and the flag does not clear the count.
        /// </summary>
        public bool ShowNumChoices
        {
            get { return _showNumChoices; }
            set { SetProperty("ShowNumChoices", ref _showNumChoices, value); }
        }

        public string PercentCompleted
        {
            get { return _percentCompleted; }
            set { SetProperty("PercentCompleted", ref _percentCompleted, value); }
        }

    }
}
