using System;
using System.IO;
using garviNo.Cornerstone.Messaging;
using ProtoBuf;

namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// A message that signals to lock some particular student's device
    /// </summary>
    [ProtoContract]
    public class LockStudentDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        /// <summary>
        /// The binary packet body is empty, so neither StudentDatabaseID nor IsLocked is carried by
        /// ReadPacket or WritePacket.
        /// </summary>
        public LockStudentDeviceMessage()
        {
        }

        /// <summary>
        /// Gets or sets the ID of the student that is receiving this message
        /// </summary>
        [ProtoMember(1)]
        public Guid StudentDatabaseID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the student device has been locked
        /// If false, the student device has been unlocked
        /// </summary>
        [ProtoMember(2)]
        public bool IsLocked { get; set; }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.LockStudentDeviceMessage; }
        }

        /// <summary>
        /// Reads nothing; after a read both properties keep their defaults, Guid.Empty and false.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }
    }
}
