/*
 * Carries the joining FlowParticipant as its only piece of data.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class ParticipantJoinsMessage : Message
    {
        public FlowParticipant participant { get; set; }
    }
}
