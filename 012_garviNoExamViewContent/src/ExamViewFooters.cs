/*
 * Holds a single footer string, stored and returned as given.
 */
namespace garviNo.ExamViewContent
{
    public class ExamViewFooters
    {
        public ExamViewFooters()
        { }

        public string FooterData { get; set; }
    }
}
