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
        // Names the Desktop code uses: questions from an existing test, on the handhelds, online.
        Existing = ExamView,
        HandHelds = 3,
        Online = 4
    }
}
