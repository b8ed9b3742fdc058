namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A student's answer to a multiple choice session question.
    /// </summary>
    public interface ITeachingSessionMultipleChoiceResponse : ITeachingSessionResponse
    {
    }
}
