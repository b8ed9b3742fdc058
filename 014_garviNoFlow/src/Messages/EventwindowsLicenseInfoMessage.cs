/*
 * Message whose EventWindows value must be passed to its only constructor and is stored in Event.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;

namespace garviNo.Flow.Messages
{
    public class EventwindowsLicenseInfoMessage : Message
    {
        public EventWindows Event;

        public EventwindowsLicenseInfoMessage(EventWindows eventW)
        {
            Event = eventW;
        }
    }
}
