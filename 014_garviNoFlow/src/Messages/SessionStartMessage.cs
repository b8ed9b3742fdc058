/*
 * Carries no data; its type alone signals a session start.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class SessionStartMessage : Message
    {}
}
