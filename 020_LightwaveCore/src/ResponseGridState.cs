/*
 * Results-zone state for a grid of response blocks. It starts with StartingBlock at 1 and every
 * block set to Hide.
 */
namespace Lightwave.Core
{
    public class ResponseGridState : ResultsZoneState
    {
        #region --- Private Variables ---
        
        /// <summary>
        /// Used both to size ResponseBlocks and as the bound of the Clear loop, so Clear covers
        /// indices 0 through 39.
        /// </summary>
        private const int MaxBlocks = 40;
        
        #endregion

        #region --- Constructor ---

        public ResponseGridState()
        {
            ResponseBlocks = new Indexers<ResponseBlockState>(MaxBlocks);

            // Must run after ResponseBlocks is created, since Clear writes into it.
            Clear();
        }

        #endregion

        #region --- Properties ---

        public int StartingBlock { get; set; }

        public Indexers<ResponseBlockState> ResponseBlocks { get; set; }

        #endregion

        #region --- Methods ---

        private void Clear()
        {
            StartingBlock = 1;

            for (int index = 0; index < MaxBlocks; index++)
			{
                ResponseBlocks[index] = ResponseBlockState.Hide;
			}
        }

        public override string ToString()
        {
            return base.ToString() + " StartingBlock [" + StartingBlock + "]";
        }
        #endregion
    }
}
