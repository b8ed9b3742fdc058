/*
 * Message carrying a single FlowParticipant property, which stays null unless assigned after the
 * empty constructor runs.
 */
using FlowDomain;
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow
{
    public class ParticipantUnmatchedMessage : Message
    {
        public ParticipantUnmatchedMessage()
        { }

        public FlowParticipant participant { get; set; }
    }
}
