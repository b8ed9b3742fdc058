namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// Where a question came from.
    /// </summary>
    public enum QuestionKind
    {
        Unknown,
        ExamView,
        ConstructedResponse
    }
}
