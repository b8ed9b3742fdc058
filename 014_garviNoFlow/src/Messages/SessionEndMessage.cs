/*
 * Carries no data; its type alone signals a session end.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class SessionEndMessage : Message
    {}
}
