namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A student's answer to a numeric session question.
    /// </summary>
    public interface ITeachingSessionNumericResponse : ITeachingSessionResponse
    {
    }
}
