/*
 * Message whose only payload is a FlowParticipant, null until the sender sets it.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow
{
    public class ParticipantMatchedMessage : Message
    {
        public ParticipantMatchedMessage()
        { }

        public FlowDomain.FlowParticipant participant { get; set; }
    }
}
