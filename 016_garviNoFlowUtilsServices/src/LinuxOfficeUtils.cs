/*
 * Reports that no Office installation is available on Linux: the version is None and the
 * capability list is empty. SetTempFolder accepts and ignores its argument. Every other member,
 * including both PowerPoint loaders and the security-advice calls, throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.FlowUtils;
using FlowDomain;
using Microsoft.Win32;

namespace garviNo.FlowUtils.Services
{
	public class LinuxOfficeUtils : IOfficeUtils
	{
		public LinuxOfficeUtils()
		{
		}

		/// <summary>
		/// None is returned for every component, whatever the argument.
		/// </summary>
		public FlowDomain.FlowCommonElements.FlowOfficeVersion GetOfficeVersion(FlowDomain.FlowCommonElements.FlowOfficeComponent component)
        {
			return FlowDomain.FlowCommonElements.FlowOfficeVersion.None;
		}

		public bool GetValueOfficeSecurityAdvise()
		{
			throw new NotSupportedException();
		}		

		public List<FlowCapabilities> GetOfficeCapabilities()
		{
			return new List<FlowCapabilities>();
		}

		public FlowTestDefinition LoadPowerpointFile(string filename, bool includeUntaggedSlides)
		{
			throw new NotSupportedException();
		}

		public FlowTestDefinition LoadPowerpointFile(string filename, int imageWidth, int imageHeight, bool includeUntaggedSlides)
		{
			throw new NotSupportedException();
		}

		public void SetTempFolder(string temp_folder)
		{
		}

		public void SetForegroudWidowActiveAplication(string src)
		{

			throw new NotSupportedException();
		}

		public void DisableOfficeSecurityAdvise(bool DisableOfficeWarnings)
		{
			throw new NotSupportedException();
		}
    }
}
