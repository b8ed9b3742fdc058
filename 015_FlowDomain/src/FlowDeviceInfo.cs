/*
 * Complementary device data holding a version string, a device type and a free-form text field.
 */
using garviNo.Cornerstone.Domain.Entities;

namespace FlowDomain
{
    public class FlowDeviceInfo : DeviceEntity
    {
        public FlowDeviceInfo()
        {
            // These defaults avoid nulls: empty strings and the Unknown type until real values are
            // set.
            Version = string.Empty;
            Type = FlowDeviceType.Unknown;
            OtherInfo = string.Empty;
        }

        public string Version
        {
            get;
            set;
        }

        public FlowDeviceType Type
        {
            get;
            set;
        }

        public string OtherInfo
        {
            get;
            set; //For VPad this is de token
        }
    }
}
