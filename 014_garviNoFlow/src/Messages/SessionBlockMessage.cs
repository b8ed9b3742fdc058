/*
 * Carries no data; its type alone signals a session block.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class SessionBlockMessage : Message
    {
    }
}
