using Srs.Core;
using System.Collections.Generic;

namespace SteamPunkMessaging
{

    /// <summary>
    /// Message that will be generated when a TMA test is started at the studio or student tablet. Will be sent to clickers and sent to the forward
    /// court via SignalR
    /// </summary>
    public class SMATestWebMessage : WebMessage
    {

        public SMATestWebMessage()
        {
            // Persistent; when one of these is stored, it replaces any stored
            // TMAQuestionWebMessage.
            this.IsPersistentState = true;
        }

        /// <summary>
        /// The three arrays are read per question, so they are expected to have matching lengths.
        /// </summary>
        public int[] QuestionTypes { get; set; }

        public int[] AnswerFormats { get; set; }

        public int[] NumberOfResponseChoices { get; set; }

        public bool IsActive { get; set; }

        public bool WillShowScores { get; set; }

        public override IEnumerable<System.Type> GetSupercedingMessageTypes()
        {
            yield return typeof(TMAQuestionWebMessage);
        }

    }
}
