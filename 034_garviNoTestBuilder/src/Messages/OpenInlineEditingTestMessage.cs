namespace garviNo.TestBuilder.Messages
{
    using garviNo.Cornerstone.Messaging;
    using FlowDomain;

    /// <summary>
    /// Message sent from one view model to request the opening of the inline editing test window.
    /// </summary>
    public class OpenInlineEditingTestMessage : Message
    {
        public FlowQuestionDefinition question;

        /// <summary>
        /// Passes the question that the inline editing window should open.
        /// </summary>
        public OpenInlineEditingTestMessage(FlowQuestionDefinition ques)
        {
            question = ques;
        }
    }
}
