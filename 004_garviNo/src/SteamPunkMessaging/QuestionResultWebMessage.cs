namespace SteamPunkMessaging
{
    /// <summary>
    /// Reports a single question's result; AnswerStatus is a plain int, not the AnswerStatus enum
    /// used by PreviousVoteWebMessage.
    /// </summary>
    public class QuestionResultWebMessage : WebMessage
    {
        public QuestionResultWebMessage()
        {
        }

        /// <summary>
        /// Int indicating the question number the answer status is regarding
        /// </summary>
        public int QuestionNumber { get; set; }

        /// <summary>
        /// Int indicating whether the individual question was completed correctly, partially, incorrectly, or unknown
        /// </summary>
        public int AnswerStatus { get; set; }
    }
}
