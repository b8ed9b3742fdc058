/*
 * Holds a single header string, stored and returned as given.
 */
namespace garviNo.ExamViewContent
{
    public class ExamViewHeaders
    {
        public ExamViewHeaders()
        { }

        public string HeaderData { get; set; }
    }
}
