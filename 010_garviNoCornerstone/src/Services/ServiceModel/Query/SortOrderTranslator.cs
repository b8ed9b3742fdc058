/*
 * Copies the property name and direction field by field between SortOrder and SortOrderDTO in both
 * directions; nothing is validated, so a null name passes through.
 */
using garviNo.Cornerstone.DomainLibrary.Query;

namespace garviNo.Cornerstone.Services.ServiceModel.Query
{
	public class SortOrderTranslator
	{
		public SortOrderTranslator()
		{
		}

		public SortOrderDTO StoreSortOrder(ISortOrder sortOrder)
		{
			return new SortOrderDTO
			       	{
			       		SortPropertyName = sortOrder.SortPropertyName, 
						IsAscending = sortOrder.IsAscending
			       	};
		}

		public SortOrder RestoreSortOrder(SortOrderDTO dto)
		{
			return new SortOrder
			       	{
						SortPropertyName = dto.SortPropertyName, 
						IsAscending = dto.IsAscending
			       	};
		}
	}
}
