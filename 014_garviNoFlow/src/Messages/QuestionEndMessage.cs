/*
 * Carries the ended FlowQuestion and a public IsTestAndParticipativemode flag; the constructor
 * sets neither.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class QuestionEndMessage : Message
    {
        public QuestionEndMessage()
        {
        }
        public FlowQuestion question { get; set; }
        public bool IsTestAndParticipativemode;
    }
}
