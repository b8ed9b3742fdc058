namespace FlowDomain
{
    /// <summary>
    /// Report kinds; -1 is Unknown, so the default 0 means Bars.
    /// </summary>
    public enum FlowReportType
    {
        Unknown = -1,
        Bars,                   //!< Bar Report.
        Pie,                    //!< Pie Report.
        Histogram,
        WordCloud,              //!< Word cloud report.
        Students,               //!< Students report
        ConstructedReport,      //!< Constructed report.
        OverTime,               //!< OverTime Report.
        Preview                 //!< Student Responses not sent to host.
    }
}
