/*
 * Message reporting the reader's state along with a bank id, a question id and a question-tab view
 * state object.
 */
#region Using Directives

using Lightwave.Core.Views;
using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging.ExamViewReaderMessages
{
    /// <summary>
    /// Ready and Stopped are aliases with the values of ReaderOpen (0) and ReaderClosed (1), so
    /// each compares equal to its pair.
    /// </summary>
    public enum ExamViewState
    {
        ReaderOpen,
        ReaderClosed,
        /// <summary>
        /// The reader is open with its test on hold.
        /// </summary>
        Paused,
        Ready = ReaderOpen,
        Stopped = ReaderClosed
    }

    public class ExamViewStateMessage : Message
    {
        #region Constructors

        public ExamViewStateMessage()
        {
            // Created here so that QuestionTabViewState is not null on a new message unless a
            // caller later assigns null.
            QuestionTabViewState = new QuestionTabViewState();
        }

        #endregion

        #region Accessors

        public ExamViewState State { get; set; }

        public int BankId { get; set; }

        public int QuestionId { get; set; }

        public QuestionTabViewState QuestionTabViewState { get; set; }

        #endregion
    }
}
