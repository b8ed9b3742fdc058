namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// Where a question came from.
    /// </summary>
    public enum QuestionKind
    {
        Unknown,
        ExamView,
        ConstructedResponse,
        // Used by the Desktop code; no member above means the same.
        HandHelds = 3,
        Online = 4
    }
}
