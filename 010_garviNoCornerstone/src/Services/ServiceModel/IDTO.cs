/*
 * Fields shared by DTOs: identity, creation and modification times, and a reference-only flag.
 */
using System;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	public interface IDTO
	{
		Guid Id { get; set; }
		DateTime CreatedTime { get; set; }
		DateTime ModifiedTime { get; set; }
		bool IsReferenceOnly { get; set; }
	}
}
