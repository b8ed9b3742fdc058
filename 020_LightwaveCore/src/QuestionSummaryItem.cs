/*
 * Summary row for one question: its number, its mode, whether it is a standard question, and how
 * many students answered it correctly.
 */
namespace Lightwave.Core
{
    public class QuestionSummaryItem : IQuestionSummaryItem
    {
        #region --- Constructor ---
        
        public QuestionSummaryItem()
        {
            
        }
        #endregion

        #region --- Properties ---

        public int Number { get; set; }

        public QuestionMode Mode { get; set; }

        public bool IsStandard { get; set; }

        public int TotalCorrect { get; set; }
        #endregion

        #region --- Methods ---

        /// <summary>
        /// Puts every field in brackets, for example a Number of 3 gives "Number [3]".
        /// </summary>
        public override string ToString()
        {
            return "Number [" + Number + "] Mode [" + Mode + "] Standard [" + IsStandard + "] TotalCorrect [" + TotalCorrect + "]";
        }
        #endregion
    }
}
