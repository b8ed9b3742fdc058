/*
 * Message carrying HomeworkId and HWPassword strings as public fields.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class GetHomeworkSessionMessage : Message 
    {
        public string HomeworkId;
        public string HWPassword;
    }
}
