/*
 * Declares the contracts for UsageLog and UsageLogEvents. They cover adding usage records singly,
 * as a list or as an array, a logging switch, and an event that carries an exception.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Starfish.UsageReporting
{
	public interface IUsageLog
	{
		void Add(IUsage usage);
		void Add(List<IUsage> usagelist);
		void Add(params IUsage[] usagearray);
		void AddDistinct(IUsage usage);
		void AddDistinct(List<IUsage> usagelist);
		void AddDistinct(IUsage[] usagearray);

		bool EnableUsageLogging { get; set; }
	}

	public interface IUsageLogEvents
	{
		event garviNo.Starfish.UsageReporting.UsageLogEvents.UsageLoggedHandler OnUsageLogged;

		void RaiseUsageLogged(System.Exception ex);
	}
}
