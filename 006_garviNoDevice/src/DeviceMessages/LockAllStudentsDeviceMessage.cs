using System.IO;
using garviNo.Cornerstone.Messaging;
using ProtoBuf;

namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// A message that represents locking a device
    /// </summary>
    [ProtoContract]
    public class LockAllStudentsDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        /// <summary>
        /// The binary packet body is empty, so IsLocked is not carried by ReadPacket or WritePacket
        /// and keeps its default of false after a read.
        /// </summary>
        public LockAllStudentsDeviceMessage()
        {

        }

        /// <summary>
        /// Gets or sets a value indicating whether the student device has been locked
        /// If false, the student device has been unlocked
        /// </summary>
        [ProtoMember(1)]
        public bool IsLocked { get; set; }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.LockAllStudentDeviceMessage; }
        }

        /// <summary>
        /// Reads nothing; IsLocked is not restored from the packet.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }
    }
}
