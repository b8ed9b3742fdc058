/*
 * Entity pairing a USB volume's device path with its hardware id; both strings stay null until
 * set.
 */
using garviNo.Cornerstone.DomainLibrary;

namespace FlowDomain
{
    public class UsbVolumeInfo : Entity
    {
        // Constructors

        public UsbVolumeInfo()
        {
        }

        // Properties

        public string DevicePath
        {
            get;
            set;
        }

        public string DeviceHardwareId
        {
            get;
            set;
        }
    }
}
