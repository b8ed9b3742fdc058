/*
 * Message subclass with no payload; receivers act on its type alone.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class AdviceSessionSavedOKMessage : Message
    {
    }
}
