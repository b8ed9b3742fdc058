/*
 * Message carrying only an EventWindows value in its Event field.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;

namespace garviNo.Flow.Messages 
{
    public class EventWindowsAboutUsMessage : Message
    {
        public EventWindows Event;
    }
}
