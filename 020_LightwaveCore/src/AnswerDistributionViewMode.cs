namespace Lightwave.Core
{
    /// <summary>
    /// Specifies various display modes for Answer Distributin data
    /// </summary>
    public enum AnswerDistributionViewMode
    {
        /// <summary>
        /// No display data is available. Typically shown before a question is run
        /// </summary>
        NoData = 0,

        /// <summary>
        /// Typically shown when a class is still running, and teacher is waiting
        /// for votes to come in
        /// </summary>
        WaitingForVotes = 1,

        /// <summary>
        /// Typically shown when a class has finished running, and the teacher is
        /// ready to view the results
        /// </summary>
        ReceivedData = 2,
        // Names used by the desktop reports.
        None = NoData,
        Hidden = NoData,
        Running = WaitingForVotes,
        Default = ReceivedData
    }
}
