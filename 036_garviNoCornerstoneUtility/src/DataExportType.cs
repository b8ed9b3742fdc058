/*
 * Names the four data export kinds callers can choose from.
 */
namespace garviNo.Cornerstone.Utility
{
    public enum DataExportType
    {
        StandardsToCPS,
        StandardsToResponse,
        Session,
        Roster
    }
}
