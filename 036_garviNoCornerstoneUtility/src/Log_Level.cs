namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Values rise with severity, so Debug is 0 and Fatal is 4.
    /// </summary>
    public enum Log_Level
    {
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4
    }
}
