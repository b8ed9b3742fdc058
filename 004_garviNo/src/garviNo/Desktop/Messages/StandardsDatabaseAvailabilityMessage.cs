/*
 * Message giving the current and available versions, a downloading flag, and download progress as
 * a float.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Desktop.Messages
{
    public class StandardsDatabaseAvailabilityMessage: Message
    {
        public string CurrentVersion { get; set; }
        public string AvailableVersion { get; set; }
        public bool IsDownloading { get; set; }
        public float PercentDownloaded { get; set; }
    }
}
