/*
 * Pairs one session student with a count of correct answers, forming a row of a performance
 * summary.
 */
namespace Lightwave.Core
{
    public class PerformanceSummaryItem : IPerformanceSummaryItem
    {
        #region --- Constructor ---

        public PerformanceSummaryItem()
        {
        }
        #endregion

        #region --- Properties ---
        
        public Srs.Core.ISessionStudent SessionStudent { get; set; }

        public int TotalCorrect { get; set; }

        #endregion

        #region --- Methods ---
 
        /// <summary>
        /// SessionStudent must be set before this is called, because its ToString is called
        /// directly. The count follows it in brackets.
        /// </summary>
        public override string ToString()
        {
            return SessionStudent.ToString() + " TotalCorrect [" + TotalCorrect + "]";
        }
        #endregion
    }
}
