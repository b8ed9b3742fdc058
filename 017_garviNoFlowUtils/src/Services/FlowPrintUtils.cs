/*
 * Holds static lookup tables for print settings: page-break choices and picture sizes.
 */
using System.Collections.Generic;

namespace garviNo.FlowUtils.Services
{
    public static class FlowPrintUtils
    {
        /// <summary>
        /// "none" stands for 0; InversePageBreaks holds the same pairs reversed.
        /// </summary>
        public static Dictionary<string, int> PageBreaks = new Dictionary<string, int>()
        {
            { "none", 0 },
            { "1", 1 },
            { "2", 2 },
            { "3", 3 },
            { "4", 4 }
        };

        public static Dictionary<int, string> InversePageBreaks = new Dictionary<int, string>()
        {
            { 0, "none" },
            { 1, "1" },
            { 2, "2" },
            { 3, "3" },
            { 4, "4" }
        };

        /// <summary>
        /// Maps a percentage label to its number, listed from largest to smallest, with no reverse
        /// table.
        /// </summary>
        public static Dictionary<string, int> PictureSizes = new Dictionary<string, int>()
        {
            { "100%", 100 },
            { "80%", 80 },
            { "60%", 60 },
            { "40%", 40 },
            { "20%", 20 }
        };
    }
}
