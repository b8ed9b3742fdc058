/*
 * Settings for a file browse or save dialog: a title, file name, filter type, save flag and
 * optional root path, which defaults to an empty string.
 */
using System;
using FlowDomain;

namespace garviNo.FlowUtils.Services
{
    public class BrowseForFileConfig
    {
        public BrowseForFileConfig() {}

        public BrowseForFileConfig(String title, String fileName, FlowFileFilterType filterType, Boolean isSave, String rootPath = "")
        {
           Title = title;
           FilterType = filterType;
           IsSave = isSave;
           FileName = fileName;
           RootPath = rootPath;
        }

        public String Title { get; set; }

        public FlowFileFilterType FilterType { get; set; }

        public String RootPath { get; set; }

        public String FileName { get; set; }

        public Boolean IsSave { get; set; }
    }
}
