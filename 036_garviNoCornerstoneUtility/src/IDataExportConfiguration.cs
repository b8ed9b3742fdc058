/*
 * Holds a data export's description, its export type and its file name.
 */
namespace garviNo.Cornerstone.Utility
{
   public interface IDataExportConfiguration
    {
        string Description { get; set; }
        DataExportType ExportType { get; set; }
        string Filename { get; set; }
    }
}
