/*
 * Holds a current and an engaged pair of bank and question ids. Both pairs are created in the
 * constructor, so neither starts null.
 */
namespace garviNo.Desktop
{
    internal class ExamViewQuestionIdTracker
    {

        public ExamViewQuestionIdTracker()
        {
            CurrentId = new ExamViewQuestionId();
            EngagedId = new ExamViewQuestionId();
        }

        public ExamViewQuestionId CurrentId { get; set; }
        public ExamViewQuestionId EngagedId { get; set; }
    }


    internal class ExamViewQuestionId
    {
        public ExamViewQuestionId()
        {
        }

        public int BankId { get; set; }
        public int QuestionId { get; set; }
    }
}
