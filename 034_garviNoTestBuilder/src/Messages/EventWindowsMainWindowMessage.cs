/*
 * Carries a single EventWindows value through the message router; the constructor only stores it
 * in the public field.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;

namespace garviNo.TestBuilder.Messages
{
    public class EventWindowsMainWindowMessage : Message 
    {
        public EventWindows EventW;

        public EventWindowsMainWindowMessage(EventWindows eventW)
            : base()
        {
            this.EventW = eventW;
        }
    }
}
