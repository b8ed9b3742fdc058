namespace Lightwave.Core
{
    /// <summary>
    /// Represents one unit of object that holds a question's summary pertaining 
    /// to a question run
    /// </summary>
    public interface IQuestionSummaryItem
    {
        /// <summary>
        /// Number, mode and standard flag are all settable, so callers can fill a summary in after
        /// it is created.
        /// </summary>
        int Number { get; set; }

        QuestionMode Mode { get; set; }

        bool IsStandard { get; set; }
    }
}
