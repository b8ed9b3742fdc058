namespace Lightwave.Core
{
    using Srs.Core;
    
    /// <summary>
    /// Represents one unit of object that holds student's performance summary
    /// </summary>
    public interface IPerformanceSummaryItem
    {
        /// <summary>
        /// The student whose correct-answer count is reported.
        /// </summary>
        ISessionStudent SessionStudent { get; }
        int TotalCorrect { get; }        
    }
}
