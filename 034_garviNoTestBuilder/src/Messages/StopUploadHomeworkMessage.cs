/*
 * Carries no data; HomeworkController aborts a running upload when it receives this message.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.TestBuilder.Messages
{
    public class StopUploadHomeworkMessage : Message
    {
        public StopUploadHomeworkMessage()
            : base()
        {
        }
    }
}
