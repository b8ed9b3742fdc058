/*
 * Holds one answer's data for binding: the given answer, the expected short answer and flags for
 * read-only and hidden state. Each setter goes through SetProperty so a bound view can follow
 * changes.
 */
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class AnswersTextsViewModel : ViewModel
    {
        public AnswersTextsViewModel()
        {
        }

        private string _Answer;
        public string Answer
        {
            get { return _Answer; }
            set { SetProperty(ref _Answer, value); }
        }

        private string _correctAnswer;
        public string CorrectAnswerShortAnswer
        {
            get { return _correctAnswer; }
            set { SetProperty(ref _correctAnswer, value); }
        }

        private bool _readOnly;
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { SetProperty(ref _readOnly, value); }
        }

        private bool _isNotVisible;
        public bool IsNotVisible
        {
            get { return _isNotVisible; }
            set { SetProperty(ref _isNotVisible, value); }
        }


    }
}
