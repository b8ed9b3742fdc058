/*
 * Holds a single instruction string, stored and returned as given.
 */
namespace garviNo.ExamViewContent
{
    public class ExamViewInstructions
    {
        public ExamViewInstructions()
        { }

        public string InstructionData { get; set; }
    }
}
