/*
 * Builds file-dialog filter strings from localized resources. The constructor resolves a shared
 * ResourceManager from the application container and starts with an empty filterTypes list.
 * setFileFilterTypes fills that list from a group, and GetFilterTypesStr then maps each entry
 * through getFileFilterTypeStr to its resource text and joins the results with '|'. If
 * GetFilterTypesStr runs before any group is set, it returns an empty string.
 */
using System.Resources;
using System.Collections.Generic;
using System;
using garviNo.Cornerstone.Configuration;

namespace FlowDomain
{
	public class FlowFileFilterType
	{
		/// <summary>
		/// Each group expands in setFileFilterTypes to an ordered list of FlowFileFilterTypes.
		/// </summary>
		public enum FlowFileFilterTypeGroup
		{
			csvTxt, xmlFll, images
		}

		public enum FlowFileFilterTypes
		{
			csv,
			txt,
			xml,
			fll,
			eul,
			xls,
			oth,
			ppt,
			pptFull,
			html,
			allFiles,
			fls,
			png,
			jpeg,
			jpg,
			bmp,
			testFull,
			xlsx,
			allImages,
			allRoster
		}

		/// <summary>
		/// Resolved once per instance in the constructor; every Get*FilterStr method reads its text
		/// through it.
		/// </summary>
		ResourceManager rm;

		public FlowFileFilterType()
		{
            rm = ApplicationContainer.Instance.ResolveConcrete<ResourceManager>();			
			filterTypes = new List<FlowFileFilterTypes>();
		}

		public string GetFlsFilterStr()
		{
			// ResourceManager.GetString returns null when the key is absent, so a missing resource
			// reaches callers as null rather than as an exception.
			return rm.GetString("fls_file_filter");
		}

		public string getCsvFilterStr()
		{
			return rm.GetString("csv_file_filter");
		}

		public string getTxtFilterStr()
		{
			return rm.GetString("txt_file_filter");
		}

		public string GetXmlFilterStr()
		{
			return rm.GetString("xml_file_filter");
		}

		public string GetFllFilterStr()
		{
			return rm.GetString("fll_file_filter");
		}

		public string GetEulFilterStr()
		{
			return rm.GetString("eul_file_filter");
		}

		public string GetXlsFilterStr()
		{
			return rm.GetString("xls_file_filter");
		}

		public string GetXlsxFilterStr()
		{
			return rm.GetString("xlsx_file_filter");
		}

		public string GetOthFilterStr()
		{
			return rm.GetString("oth_file_filter");
		}

		public string GetPptFilterStr()
		{
			return rm.GetString("ppt_file_filter");
		}

		/// <summary>
		/// pptFull reads the pptx key, not a key named after the enum member.
		/// </summary>
		public string GetPptFullFilterStr()
		{
			return rm.GetString("pptx_file_filter");
		}

		/// <summary>
		/// testFull maps here through getFileFilterTypeStr, to the combined ppt_fll key.
		/// </summary>
		public string GetLoadTestFilterStr()
		{
			return rm.GetString("ppt_fll_file_filter");
		}

		public string GetHtmlFilterStr()
		{
			return rm.GetString("html_file_filter");
		}

		public string GetAllFilesFilterStr()
		{
			return rm.GetString("all_file_filter");
		}

		public string GetPngFilterStr()
		{
			return rm.GetString("png_file_filter");
		}

		public string GetJpgFilterStr()
		{
			return rm.GetString("jpg_file_filter");
		}

		public string GetJpegFilterStr()
		{
			return rm.GetString("jpeg_file_filter");
		}

		public string GetBmpFilterStr()
		{
			return rm.GetString("bmp_file_filter");
		}

		public string GetAllImagesFilterStr()
		{
			return rm.GetString("all_images_filter");
		}

        public string GetAllRosterFilesFilterStr()
        {
            return rm.GetString("roster_archives_file_filter");
        }

		/// <summary>
		/// Every FlowFileFilterTypes member has a case, so the default is reached only by a cast
		/// integer outside the enum.
		/// </summary>
		public string getFileFilterTypeStr(FlowFileFilterTypes filterType)
		{
			switch(filterType)
			{
				case FlowFileFilterTypes.csv:
					return getCsvFilterStr();
				case FlowFileFilterTypes.txt:
					return getTxtFilterStr();
				case FlowFileFilterTypes.xml:
					return GetXmlFilterStr();
				case FlowFileFilterTypes.fll:
					return GetFllFilterStr();	
				case FlowFileFilterTypes.eul:
					return GetEulFilterStr();
				case FlowFileFilterTypes.xls:
					return GetXlsFilterStr();
				case FlowFileFilterTypes.xlsx:
					return GetXlsxFilterStr();
				case FlowFileFilterTypes.oth:
					return GetOthFilterStr();
				case FlowFileFilterTypes.ppt:
					return GetPptFilterStr();
				case FlowFileFilterTypes.pptFull:
					return GetPptFullFilterStr();
				case FlowFileFilterTypes.html:
					return GetHtmlFilterStr();
				case FlowFileFilterTypes.allFiles:
					return GetAllFilesFilterStr();
				case FlowFileFilterTypes.fls:
					return GetFlsFilterStr();
				case FlowFileFilterTypes.png:
					return GetPngFilterStr();
				case FlowFileFilterTypes.jpg:
					return GetJpgFilterStr(); 
				case FlowFileFilterTypes.jpeg:
					return GetJpegFilterStr();
				case FlowFileFilterTypes.bmp:
					return GetBmpFilterStr();
				case FlowFileFilterTypes.testFull:
					return GetLoadTestFilterStr();
				case FlowFileFilterTypes.allImages:
					return GetAllImagesFilterStr();
                case FlowFileFilterTypes.allRoster:
                    return GetAllRosterFilesFilterStr();
				default:
					throw new ArgumentOutOfRangeException("filterType");
			}
		}

		public List<FlowFileFilterTypes> filterTypes
		{
			get;
			set;
		}

		/// <summary>
		/// Replaces the list rather than appending to it, so earlier selections are discarded; the
		/// order entries are added is the order the joined string lists them.
		/// </summary>
		public void setFileFilterTypes(FlowFileFilterTypeGroup fFFilterTypeGroup)
		{
			filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes>();

			if(fFFilterTypeGroup == FlowFileFilterTypeGroup.xmlFll)
			{
				filterTypes.Add(FlowFileFilterTypes.xml);
				filterTypes.Add(FlowFileFilterTypes.fll);
			}
			else if(fFFilterTypeGroup == FlowFileFilterTypeGroup.csvTxt)
			{
				filterTypes.Add(FlowFileFilterTypes.csv);
				filterTypes.Add(FlowFileFilterTypes.txt);
			}
			else if(fFFilterTypeGroup == FlowFileFilterTypeGroup.images)
			{
				// The combined all-images entry goes first, ahead of the single formats.
				filterTypes.Add(FlowFileFilterTypes.allImages);
				filterTypes.Add(FlowFileFilterTypes.png);
				filterTypes.Add(FlowFileFilterTypes.jpeg);
				filterTypes.Add(FlowFileFilterTypes.jpg);
				filterTypes.Add(FlowFileFilterTypes.bmp);
			}
		}

		public string GetFilterTypesStr()
		{
			String filterTypesStr = string.Empty;
			
			foreach(FlowFileFilterTypes fft in filterTypes)
			{
				// The separator is added only once text has built up, so an empty or null first
				// resource adds no leading '|'. Example: group csvTxt yields the csv text, then
				// '|', then the txt text.
				if(string.IsNullOrEmpty(filterTypesStr))
				{
					filterTypesStr +=  getFileFilterTypeStr(fft);
				}
				else
				{
					filterTypesStr = filterTypesStr +  "|";
					filterTypesStr += getFileFilterTypeStr(fft);
				}
			}

			return filterTypesStr;
		}

		public List<FlowFileFilterTypes> GetFilterTypes()
		{
			// Returns the live list, so changes a caller makes to it show up in the next
			// GetFilterTypesStr.
			return filterTypes;
		}
	}
}
