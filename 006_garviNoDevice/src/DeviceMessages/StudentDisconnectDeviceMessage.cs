using System;
using System.IO;
using garviNo.Cornerstone.Messaging;
using ProtoBuf;

namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// A message that signals to disconnect a student device
    /// </summary>
    [ProtoContract]
    public class StudentDisconnectDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        /// <summary>
        /// The binary packet body is empty, so StudentDatabaseID and DisconnectReason are not
        /// carried by ReadPacket or WritePacket.
        /// </summary>
        public StudentDisconnectDeviceMessage()
        {
        }

        /// <summary>
        /// Gets or sets the ID of the student that is receiving this message
        /// </summary>
        [ProtoMember(1)]
        public Guid StudentDatabaseID { get; set; }

        /// <summary>
        /// Gets or sets the disconnect reason
        /// </summary>
        [ProtoMember(2)]
        public StudentDisconnectReason DisconnectReason { get; set; }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.StudentDisconnectDeviceMessage; }
        }

        /// <summary>
        /// Reads nothing; after a read DisconnectReason keeps its default and StudentDatabaseID
        /// stays Guid.Empty.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }
    }
}
