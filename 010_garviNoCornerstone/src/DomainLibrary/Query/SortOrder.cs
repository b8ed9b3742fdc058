namespace garviNo.Cornerstone.DomainLibrary.Query
{
	public interface ISortOrder
	{
		/// <summary>
		/// Gets or sets a string that represents the name
		/// of a property to be sorted on.
		/// </summary>
		string SortPropertyName
		{
			// This is the name of the property that results are sorted on.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a boolean that represents the sort order,
		/// true if ascending, false if descending
		/// </summary>
		bool IsAscending
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Represents a sort order to be applied to a specifically
	/// typed list of entities.
	/// </summary>
	public class SortOrder : ISortOrder
	{
		public SortOrder()
		{
		}

		/// <summary>
		/// Gets or sets a string that represents the name
		/// of a property to be sorted on.
		/// </summary>
		public string SortPropertyName { get; set; }


		/// <summary>
		/// Gets or sets a boolean that represents the sort order,
		/// true if ascending, false if descending
		/// </summary>
		public bool IsAscending { get; set; }
	}
}
