using Srs.Core;
using System.Collections.Generic;


namespace SteamPunkMessaging
{
    /// <summary>
    /// Message that will be shared with web students via SignalR and clickers
    /// representing the start or end of a test question.
    /// </summary>
    public class TMAQuestionWebMessage : WebMessage
    {

        public TMAQuestionWebMessage()
        {
            // Persistent; storing one replaces a stored SMATestWebMessage, and an
            // SMATestWebMessage replaces this in turn, so only one of the two is kept.
            this.IsPersistentState = true;
        }

        /// <summary>
        /// An int indicating the SRS question type (ST, SR, TF, FITB)
        /// </summary>
        public int QuestionType { get; set; }

        /// <summary>
        /// Bool indicating whether we are showing correct/incorrect on clickers
        /// </summary>
        public bool ShowCorrectIncorrect { get; set; }

        /// <summary>
        /// An int indicating the SRS Answer Format (AZ, GridIn)
        /// </summary>
        public int AnswerFormat { get; set; }

        /// <summary>
        /// An int indicating the number of possible answer choices
        /// </summary>
        public int NumberOfResponseChoices { get; set; }

        /// <summary>
        /// Marks whether the question is starting or ending; the message stays persistent in both
        /// cases.
        /// </summary>
        public bool IsActive { get; set; }

        public override IEnumerable<System.Type> GetSupercedingMessageTypes()
        {
            yield return typeof(SMATestWebMessage);
        }

    }
}
