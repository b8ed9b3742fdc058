/*
 * Result of a file browse dialog, including the chosen path, whether it was closed or cancelled,
 * whether it saved, and the nested filter-type value.
 */
using System;
using FlowDomain;

namespace garviNo.FlowUtils.Services
{
	public class BrowseForFileResponseObj 
	{
		public BrowseForFileResponseObj() {}

		public BrowseForFileResponseObj(String filePath, Boolean closedOrCancelled, Boolean isSaved, FlowFileFilterType.FlowFileFilterTypes filterType)
		{
			FilePath = filePath;
			ClosedOrCancelled = closedOrCancelled;
			IsSaved = isSaved;
			FilterType = filterType;
		}

		public String FilePath { get; set; }

		public Boolean ClosedOrCancelled { get; set; }

		public Boolean IsSaved { get; set; }

		public FlowFileFilterType.FlowFileFilterTypes FilterType { get; set; }
	}
}
