namespace SteamPunkMessaging
{

    /// <summary>
    /// Message that will be broadcasted to web students and also desktop when server indicates that a vote has been accepted from one of the students.
    /// </summary>
    public class VoteAckWebMessage : WebMessage
    {

        public VoteAckWebMessage()
        {
        }

        /// <summary>
        /// If a student re-votes before server acknowledges responses, we need to distinguish these two vote attempts
        /// </summary>
        public int VoteSequenceNumber { get; set; }

        /// <summary>
        /// Index of question for which Vote was accepted. 1-based
        /// </summary>
        public int QuestionNumber { get; set; }
    }
}
