/*
 * Message carrying HomeworkId, HWPassword and ValueArea strings as public fields.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class GetHomeworkDefinitionMessage : Message
    {
        public string HomeworkId;
        public string HWPassword;
        public string ValueArea;
    }
}
