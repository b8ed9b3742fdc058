namespace garviNo.Cornerstone.Utility
{
    public static class IntExtensions
    {
        /// <summary>
        /// The number of set bits, e.g. 5 (binary 101) gives 2.
        /// </summary>
        public static int CountNumberOfHighBits(this int value)
        {
            int count = 0;
            for (uint bits = (uint)value; bits != 0; bits >>= 1)
            {
                count += (int)(bits & 1);
            }
            return count;
        }
    }
}
