/*
 * Carries no data; its type alone signals a session resume.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class SessionResumeMessage : Message
    {
    }
}
