/*
 * Holds what a results zone shows for an answer distribution: the data, the view mode, which
 * starts as NoData, and the correct-answer display. A static helper splits answer labels into
 * short lines around the "(+/-)" margin-of-error marker.
 */
using System.Collections.Generic;
using garviNo.Device.DeviceMessages;
using static garviNo.Device.ControlMap;
using Srs.Core;

namespace Lightwave.Core
{
	public class AnswerDistributionState : ResultsZoneState
	{
		public AnswerDistributionState()
		{
			Mode = AnswerDistributionViewMode.NoData;
		}

        private static string MOE_UNICODE_SYMBOL = "(±)";
        private static string MOE_SYMBOL = "(+/-)";
        private static char HORIZONTAL_ELLIPSIS = '…';

        private static int MAX_CH_PER_LINE = 6;

		#region "properties"
		public ICollection<IAnswerDistribution> Data { get; set; }
		public AnswerDistributionViewMode Mode { get; set; }
		public bool IsDisplayed { get; set; }
		public bool IsShowingCorrectAnswer { get; set; }
		public string CorrectAnswerDisplayText { get; set; }
		public int TotalCorrect { get; set; }
        public static string MarginOfErrorUnicodeSymbol { get { return MOE_UNICODE_SYMBOL; } }
        public static string MarginOfErrorTextSymbol { get { return MOE_SYMBOL; } }
		#endregion "properties"

		public override string ToString()
		{
			return base.ToString() + " Mode [" + Mode + "] IsDisplayed [" + IsDisplayed + "] IsShowingCorrectAnswer [" + IsShowingCorrectAnswer + "]";
		}

        /// <summary>
        /// Lines hold MAX_CH_PER_LINE, which is 6 characters. A marker at index 4 or 5 gets a
        /// newline before it. A marker at index 6 or later, in text longer than 12 characters,
        /// keeps at most 8 leading characters, adds '…' and the marker, dropping anything after it,
        /// then breaks at 6. For example, "Answer text (+/-)" becomes "Answer", newline, "
        /// t…(+/-)". Any other text longer than 6 characters breaks at 6. A null answer throws.
        /// </summary>
        public static string FormatAnswerDistributionText(string answer)
        {
            int moeIdx = answer.IndexOf(MOE_SYMBOL);
            if (moeIdx > 3 && moeIdx < MAX_CH_PER_LINE)
            {
                answer = answer.Insert(moeIdx, "\n");
            }
            else if (moeIdx >= 6 && answer.Length > 12)
            {
                answer = string.Format("{0}{1}{2}", answer.Substring(0, System.Math.Min(8, moeIdx)), HORIZONTAL_ELLIPSIS, MOE_SYMBOL);
                answer = answer.Insert(MAX_CH_PER_LINE, "\n");
            }
            else if (answer.Length > MAX_CH_PER_LINE)
            {
                answer = answer.Insert(MAX_CH_PER_LINE, "\n");
            }
            return answer;
        }
    }
}
