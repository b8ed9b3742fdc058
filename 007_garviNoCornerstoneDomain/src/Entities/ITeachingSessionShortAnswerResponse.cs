namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A student's answer to a short answer session question.
    /// </summary>
    public interface ITeachingSessionShortAnswerResponse : ITeachingSessionResponse
    {
    }
}
