/*
 * Reports no PowerPoint import capabilities on Linux, and ImportFromPPT throws
 * NotSupportedException without invoking either callback.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.FlowUtils;
using FlowDomain;

namespace garviNo.FlowUtils.Services
{
	public class LinuxImportPPTUtils : IImportPPTUtils
	{
		public LinuxImportPPTUtils()
		{		
		}

		public List<FlowCapabilities> GetImportPPTCapabilities()
		{
			return new List<FlowCapabilities>();
		}

		public void ImportFromPPT(string filePath, Action<FlowTestDefinition> OkCallback, Action<FlowErrorCodes> KoCallback, bool includeUntaggedSlides = true)
		{
			throw new NotSupportedException();
		}

	}
}
