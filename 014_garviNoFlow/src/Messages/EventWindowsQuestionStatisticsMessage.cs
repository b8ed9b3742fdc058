/*
 * Message pairing an EventWindows value with Maximize and Pin flags, all as public fields.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;

namespace garviNo.Flow.Messages
{
    public class EventWindowsQuestionStatisticsMessage : Message
    {
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }
}
