using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class BacktoQuestionLaunchPage : Message
    {
        /// <summary>
        /// False by default, so senders that do not set it get the non-homework path.
        /// </summary>
        public bool IsHomeworkLoad = false; // call from HWTrackCorrectStudentVM or from CpsReceiverDetectionVM
    }
}
