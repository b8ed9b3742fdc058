/*
 * Message carrying an EventWindows value, a FlowQuestion in quest, and a Save flag.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;
using FlowDomain;

namespace garviNo.Flow.Messages 
{
    public class EventWindowsEditQuestionImpromtuMessage : Message
    {
        public EventWindows Event;
        public FlowQuestion quest;
        public bool Save;
    }
}
