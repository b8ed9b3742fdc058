using garviNo.Cornerstone.Messaging;

namespace Lightwave.Core
{
    /// <summary>
    /// Message indicating a tagged question has started
    /// </summary>
    public class TaggedQuestionStartedMessage : Message
    {
    }
}
