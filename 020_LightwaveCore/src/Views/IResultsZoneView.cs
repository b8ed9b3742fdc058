/*
 * Takes the results zone state and gives per-page item limits for three reports.
 */
namespace Lightwave.Core.Views
{
    public interface IResultsZoneView
    {
        void SetResultsZoneState(ResultsZoneState state);

        int StudentPerformanceReportMaxItemsPerPage { get; }
        int PerformanceSummaryReportMaxItemsPerPage { get; }
        int ItemSummaryReportMaxItemsPerPage { get; }
    }
}
