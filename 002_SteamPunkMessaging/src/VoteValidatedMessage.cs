/*
 * Message reporting a checked vote: sticker id, question number, answer and correctness.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class VoteValidatedMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public int StickerID { get; set; }

        public int QuestionNumber { get; set; }

        public string Answer { get; set; }

        /// <summary>
        /// Nullable, so null is a third state beside true and false; it reads null until set.
        /// </summary>
        public bool? IsCorrect { get; set; }

        public bool HasCorrectAnswer { get; set; }

        #endregion
    }
}
