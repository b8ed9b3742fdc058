/*
 * Results-zone state for a performance summary: the number of questions plus a collection of
 * PerformanceSummaryItem rows, which the constructor creates from maxItemsPerPage.
 */
namespace Lightwave.Core
{
    public class PerformanceSummaryState : ResultsZoneState
    {
        #region --- Constructor ---

        public PerformanceSummaryState(int maxItemsPerPage) 
        {
            PerformanceSummaryItems = new Indexers<PerformanceSummaryItem>(maxItemsPerPage);
        }
        #endregion

        #region --- Properties ---

        public int NumberOfQuestions { get; set; }

        public Indexers<PerformanceSummaryItem> PerformanceSummaryItems { get; set; }
        
        #endregion

        #region --- Methods ---
        
        /// <summary>
        /// Adds the question count to the title, page text and correct-answer flag text that
        /// ResultsZoneState builds.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " NumberOfQuestions [" + NumberOfQuestions + "]";
        }
        #endregion
    }
}
