/*
 * Names two threshold settings, and HIGH holds the lower value, 0.
 */
namespace garviNo.Cornerstone.Utility
{
    public enum Log_Threshold_Level
    {
        HIGH = 0,
        LOW = 1
    }
}
