using Srs.Core;

namespace SteamPunkMessaging
{

    /// <summary>
    /// Message that will be generated when a client requests a PreviousVote on clickers or forward to work browsers. Will return their first ever vote they cast.
    /// </summary>
    public class PreviousVoteWebMessage : WebMessage
    {

        public PreviousVoteWebMessage() { }

        /// <summary>
        /// Status holds the result for the vote returned here, using the AnswerStatus values
        /// unknown, incorrect, correct and partial.
        /// </summary>
        public int QuestionNumber { get; set; }

        public string Vote { get; set; }

        /// <summary>
        /// Answer status (unknown, incorrect, correct, partial)
        /// </summary>
        public AnswerStatus Status { get; set; }
    }
}
