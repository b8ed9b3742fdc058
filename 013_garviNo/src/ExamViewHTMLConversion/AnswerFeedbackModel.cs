using System.Drawing.Drawing2D;

namespace garviNo.ExamViewHTMLConversion
{
    /// <summary>
    /// Model to hold answer feedback information
    /// </summary>
    public class AnswerFeedbackModel
    {
        // Answer feedback label
        public string Label { get; set; }
        // Answer feedback value
        public string Value { get; set; }
    }
}
