/*
 * Message identifying a question by its QuestionType and by QuestionId and InternalId strings,
 * with an EventWindows value and an IsSessionManagement flag.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils;

namespace garviNo.Flow.Messages
{
    public class EventWindowsEditQuestionMessage : Message
    {
        public QuestionType Type;
        public string QuestionId;
        public string InternalId;
        public EventWindows Event;
        public bool IsSessionManagement;
    }
}
