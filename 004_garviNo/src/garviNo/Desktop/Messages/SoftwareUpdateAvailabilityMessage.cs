/*
 * Message reporting update state as three flags, download progress as a float, and the available
 * and current versions as strings.
 */
namespace garviNo.Desktop.Messages
{
    using Cornerstone.Messaging;

    public class SoftwareUpdateAvailabilityMessage : Message
    {
        public bool IsUpdateAvailable { get; set; }
        public bool IsUpdateDownloaded { get; set; }
        public bool IsUpdateDownloading { get; set; }
        public float PercentDownloaded { get; set; }
        public string AvailableUpdateVersion { get; set; }
        public string CurrentVersion { get; set; }
    }
}
