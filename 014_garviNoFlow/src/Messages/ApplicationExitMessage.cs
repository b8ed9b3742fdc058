/*
 * Carries no data; its type alone signals an application exit.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class ApplicationExitMessage : Message
    {}
}
