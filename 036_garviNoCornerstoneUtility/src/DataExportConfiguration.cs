/*
 * Holds an export's description, export type and filename as plain settable properties for
 * IDataExportConfiguration, with no checks and no defaults.
 */
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Utility
{
    public class DataExportConfiguration : IDataExportConfiguration
    {
        public DataExportConfiguration()
        {

        }

        public string Description
        {
            get;
            set;
        }

        public DataExportType ExportType
        {
            get;
            set;
        }

        public string Filename
        {
            get;
            set;
        }
    }
}
