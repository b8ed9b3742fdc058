/*
 * Message made of auto-properties: a FlowQuestionSource, text and header strings, and the
 * loadSession, detectDevices and LoadHomework flags, which stay false unless set.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class GotoPageWindowsSendingMessage : Message
    {
        public FlowQuestionSource source { get; set; }
        public string TextContentMessage { get; set; }
        public string HeaderText { get; set; }
        public bool loadSession { get; set; }
        public bool detectDevices { get; set; }
        public bool LoadHomework { get; set; }
    }
}
