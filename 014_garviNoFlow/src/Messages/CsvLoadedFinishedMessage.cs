/*
 * Message subclass with no payload, declared as CSVLoadedFinishedMessage.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class CSVLoadedFinishedMessage : Message
    {
    }
}
