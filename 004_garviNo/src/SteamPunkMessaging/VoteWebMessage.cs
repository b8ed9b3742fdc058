namespace SteamPunkMessaging
{

    /// <summary>
    /// Message that will be generated when a chosen answer is selected on clickers or forward to work browsers. Will be sent to server.
    /// </summary>
    public class VoteWebMessage : WebMessage
    {

        /// <summary>
        /// QuestionNumber is 1-based here; Vote is a string even though it holds a choice index.
        /// </summary>
        public VoteWebMessage() { }

        /// <summary>
        /// Whatever unique ID the student uses to join against (can be CSN on tablets/mobile web, otherwise defines as id)
        /// </summary>
        public string StudentId { get; set; }

        /// <summary>
        /// Whatever unique id/name the student is called on the roster.
        /// </summary>
        public string ConnectionId { get; set; }

        /// <summary>
        /// Will only be used in the case of multiple choice questions. Input should be mapped to valid index of answer choices.
        /// e.g. 0 = A, 1 = B, 2 = C ....
        /// </summary>
        public string Vote { get; set; }

        /// <summary>
        /// 1-based index of question that Vote is for
        /// </summary>
        public int QuestionNumber { get; set; }

        /// <summary>
        /// For wifi clickers, we need to have an identifier that is mapped to the accepted answer formats (numbers 1-63)
        /// </summary>
        public int PadId { get; set; }

        /// <summary>
        /// Student's sequence number for this vote, if they remembered.
        /// Will be echoed by ACK, so they can distinguish multiple votes
        /// </summary>
        public int VoteSequenceNumber { get; set; }

    }
}
