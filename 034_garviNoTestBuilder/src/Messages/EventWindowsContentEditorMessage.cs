/*
 * Carries an EventWindows value and, optionally, the question definition to work on; the question
 * field stays null when the constructor's second argument is omitted.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;
using FlowDomain;

namespace garviNo.TestBuilder.Messages
{
    public class EventWindowsContentEditorMessage : Message
    {
        public EventWindows EventW;
        public FlowQuestionDefinition QuestionDefinition;


        public EventWindowsContentEditorMessage(EventWindows eventWindow, FlowQuestionDefinition question = null)
        {
            this.EventW = eventWindow;
            this.QuestionDefinition = question;
        }
    }
}
