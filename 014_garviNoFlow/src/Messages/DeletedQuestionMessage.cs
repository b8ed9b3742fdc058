/*
 * Message wrapping one FlowQuestion that is passed to its only constructor and exposed as the
 * public field DeletedQuestion.
 */
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class DeletedQuestionMessage : Message
    {
        public FlowQuestion DeletedQuestion;

        public DeletedQuestionMessage(FlowQuestion DeletedQuestion)
        {
            this.DeletedQuestion = DeletedQuestion;
        }
    }
}
