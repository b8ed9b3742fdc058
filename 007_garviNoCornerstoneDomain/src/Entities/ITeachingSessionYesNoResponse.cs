namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A student's answer to a yes/no session question.
    /// </summary>
    public interface ITeachingSessionYesNoResponse : ITeachingSessionResponse
    {
    }
}
