namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Values rise with severity, so DEBUG is 0 and FATAL is 4.
    /// </summary>
    public enum Log_Level
    {
        DEBUG = 0,
        INFO = 1,
        WARN = 2,
        ERROR = 3,
        FATAL = 4
    }
}
