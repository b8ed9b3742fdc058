namespace Lightwave.Core
{
    public class StudentPerformanceState : ResultsZoneState
	{
		public StudentPerformanceState(int maxItemsPerPage)
		{
			// The page size passed in sets how many performance items the indexer holds on each
			// page.
			StudentPerformanceItems = new Indexers<StudentPerformanceItem>(maxItemsPerPage);
		}

		/// <summary>
		/// Gets or sets the student performance items being shown in the view.
		/// </summary>
		/// <value>
		/// The student performance items.
		/// </value>
		public Indexers<StudentPerformanceItem> StudentPerformanceItems { get; set; }
	}
}
