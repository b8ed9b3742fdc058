using System;
using garviNo.Cornerstone.Domain.Entities;

namespace FlowDomain
{
    /// <summary>
    /// The FlowDevice class contains attributes of student devices.
    /// </summary>
    /// <remarks>
    /// This patter is always:
    /// FlowObject: where all the relevant class attributes live (e.g. HW or Session)
    /// FlowObjectInfo: where all complementary info lives. It allows the encapsulation of info that not always/usature used by the prgram.
    ///                 This blocks help us to restrain the use of unnecessary objects and allows better loading speeds. Sometimes it is usefull
    ///                 to relate with other classes for aggregations reasons.
    /// </remarks>
    public class FlowDevice : DeviceEntity
    {
        /// <summary>
        /// Each device gets a new Guid and a non-null DeviceInfo, so DeviceInfo can be read without
        /// a null check unless replaced.
        /// </summary>
        public FlowDevice()
        {
            Id = Guid.NewGuid();
            DeviceInfo = new FlowDeviceInfo();
        }

        /// <summary>
        /// DeviceId is use to achieve backwards compatibility in order to support file backups.
        /// This serves no other purpouse and it should not be use outsude of BaseController serialization mechanisms
        /// </summary>
        public string DeviceId
        {
            get;
            set;
        }

        public FlowDeviceInfo DeviceInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Display name, also set from the deviceid element in FlowParticipant.addUser.
        /// </summary>
        public string name
        {
            get;
            set;
        }

        public string address
        {
            get;
            set;
        }

        /// <summary>
        /// Second address of the device.
        /// </summary>
        public string address2
        {
            get;
            set;
        }

        public string serialNumber
        {
            get;
            set;
        }
    }
}
