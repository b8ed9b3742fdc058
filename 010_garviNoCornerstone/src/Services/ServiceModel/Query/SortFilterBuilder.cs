/*
 * Converts whole filter and sort collections between domain query objects and DTOs, handing each
 * item to DataFilterTranslator or SortOrderTranslator.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary.Query;

namespace garviNo.Cornerstone.Services.ServiceModel.Query
{
	public class SortFilterBuilder
	{
		public SortFilterBuilder()
		{
		}

		/// <summary>
		/// Both output lists are always created, so a null input yields an empty list rather than
		/// null.
		/// </summary>
		public static void CreateFilterDtos(ICollection<IDataFilter> filters, IList<ISortOrder> sorts, out List<DataFilterDTO> filterDtos, out List<SortOrderDTO> sortDtos)
		{
			DataFilterTranslator translator = new DataFilterTranslator();
			filterDtos = new List<DataFilterDTO>();
			if (filters != null)
			{
				// The foreach casts each IDataFilter to DataFilter, so any other implementation
				// throws InvalidCastException; in the same way, each sort must be a SortOrder.
				foreach (DataFilter filter in filters)
				{
					filterDtos.Add(translator.StoreFilter(filter));
				}
			}

			SortOrderTranslator sortOrderTranslator = new SortOrderTranslator();
			sortDtos = new List<SortOrderDTO>();
			if (sorts != null)
			{
				foreach (SortOrder sortOrder in sorts)
				{
					sortDtos.Add(sortOrderTranslator.StoreSortOrder(sortOrder));
				}
			}
		}

		/// <summary>
		/// The reverse mapping; each translator is created only for a non-null array, and an empty
		/// list is returned in place of a null one.
		/// </summary>
		public static void CreateFilters(DataFilterDTO[] filters, SortOrderDTO[] sorts, out List<IDataFilter> dataFilters, out List<ISortOrder> dataSorts)
		{
			dataFilters = new List<IDataFilter>();
			if (filters != null)
			{
				var translator = new DataFilterTranslator();
				foreach (var filter in filters)
				{
					dataFilters.Add(translator.RestoreFilter(filter));
				}
			}

			dataSorts = new List<ISortOrder>();
			if (sorts != null)
			{
				var sortOrderTranslator = new SortOrderTranslator();
				foreach (var sort in sorts)
				{
					dataSorts.Add(sortOrderTranslator.RestoreSortOrder(sort));
				}
			}
		}
	}
}
