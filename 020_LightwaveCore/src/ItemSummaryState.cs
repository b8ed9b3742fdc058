/*
 * Holds a results zone's item summary: the filters, the class size and average text, and one page
 * of question summary items. It starts marked empty.
 */
using Lightwave.Core;
using garviNo.Device.DeviceMessages;
using static garviNo.Device.ControlMap;
using System.Collections.Generic;

namespace Lightwave.Core
{
	public class ItemSummaryState : ResultsZoneState
	{
		public ItemSummaryState(int maxItemsPerPage)
		{
			// Sized once to maxItemsPerPage; because the indexer clamps, reads past the page
			// return its last slot.
			QuestionSummaryItems = new Indexers<QuestionSummaryItem>(maxItemsPerPage);
			IsEmpty = true;
		}

		#region "properties"
		public HashSet<QuestionMode> FilterOptions { get; set; }
		public int ClassSize { get; set; }
		public string ClassAverageText { get; set; }
		public bool IsEmpty { get; set; }
		public Indexers<QuestionSummaryItem> QuestionSummaryItems { get; set; }
		#endregion "properties"

		public override string ToString()
		{
			return base.ToString() + " ClassAverageText [" + ClassAverageText + "] ClassSize [" + ClassSize + "] Empty [" + IsEmpty + "]";
		}
	}
}
