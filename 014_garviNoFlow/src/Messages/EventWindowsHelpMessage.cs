/*
 * Message carrying an EventWindows value, Maximize and Pin flags, and a HelpType in helpType.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class EventWindowsHelpMessage : Message
    {
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
        public HelpType helpType;
    }
}
