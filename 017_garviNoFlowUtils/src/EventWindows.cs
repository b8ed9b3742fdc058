namespace garviNo.FlowUtils
{
    /// <summary>
    /// Supported Window Events. 
    /// Open
    /// Minimice
    /// Pin
    /// Maximice
    /// Restore
    /// Close
    /// Redimension
    /// </summary>
    public enum EventWindows
    {
        /// <summary>
        /// Window events the tool distinguishes. Member names are kept as spelled, since callers
        /// refer to them.
        /// </summary>
        Open, Minimice, Pin, Maximice, Restore, Close, Redimension, Move
    }
}
