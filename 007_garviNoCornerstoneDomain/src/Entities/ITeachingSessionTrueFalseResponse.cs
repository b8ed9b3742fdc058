namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A student's answer to a true/false session question.
    /// </summary>
    public interface ITeachingSessionTrueFalseResponse : ITeachingSessionResponse
    {
    }
}
