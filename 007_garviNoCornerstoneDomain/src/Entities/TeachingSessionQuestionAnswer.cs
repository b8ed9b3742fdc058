/*
 * Records one distinct answer given to a session question, with its display form and whether it
 * counts as correct. IsCorrect defers to the owning question's grading override, and when it
 * changes it asks that question to refresh its responses and totals.
 */
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class TeachingSessionQuestionAnswer : Entity, ITeachingSessionQuestionAnswer
    {
        public TeachingSessionQuestionAnswer()
        {
            
        }
        private string answer;

        public virtual string Answer
        {
            get { return answer; }
            set
            {
                // An unchanged value skips SetProperty entirely.
                if (Answer != value)
                {
                    SetProperty("Answer", ref answer, value);
                }
            }
        }
        private string displayValue;

        public virtual string DisplayValue
        {
            get { return displayValue; }
            set
            {
                if (DisplayValue != value)
                {
                    SetProperty("DisplayValue", ref displayValue, value);
                }
            }
        }

        private bool isCorrect;
        public virtual bool IsCorrect
        {
            // Omitted and AllCorrect both read as correct, and AllIncorrect reads as incorrect. In
            // every other case, including UseSpecifiedAnswer or no question at all, the stored
            // value is returned.
            get
            {
                if (SessionQuestion != null)
                {
                    if (SessionQuestion.IsOmitted)
                        return true;
                    else if (SessionQuestion.AllCorrect)
                        return true;
                    else if (SessionQuestion.AllIncorrect)
                        return false;
                }
                return isCorrect;
            }
            set
            {
                // The guard compares against the effective value, so under an override, assigning
                // the overridden result is ignored and the stored field keeps its old value.
                // Example: with AllCorrect on, setting true changes nothing.
                if (IsCorrect != value)
                {
                    SetProperty("IsCorrect", ref isCorrect, value);
                    if (SessionQuestion != null)
                    {
                        SessionQuestion.FireAllPropertiesOnResponseAndTeachingSession();
                    }
                }
            }
        }

        private ITeachingSessionQuestion sessionQuestion;

        public virtual ITeachingSessionQuestion SessionQuestion
        {
            get { return sessionQuestion; }
            set { SetProperty("SessionQuestion", ref sessionQuestion, value); }
        }
    }
}
