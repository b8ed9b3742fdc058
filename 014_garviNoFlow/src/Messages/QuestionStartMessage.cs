/*
 * Carries the FlowQuestion to start and whether a partial screenshot should be used.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class QuestionStartMessage : Message
    {
        public bool usePartialScreenshot { get; set; }
        public FlowQuestion question { get; set; }
    }
}
