using System;
using System.IO;
using garviNo.Cornerstone.Messaging;
using ProtoBuf;

namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// Signals to clear all annotations from request
    /// </summary>
    [ProtoContract]
    public class ConstructedResponseClearAllAnnotationsDeviceMessage : DeviceMessageBase, IProtoBufSerialization
    {
        /// <summary>
        /// The binary packet body is empty, so StudentDatabaseID is not carried by ReadPacket or
        /// WritePacket.
        /// </summary>
        public ConstructedResponseClearAllAnnotationsDeviceMessage()
        {
        }

        /// <summary>
        /// Gets or sets the ID of the student that has sent the message
        /// </summary>
        [ProtoMember(1)]
        public Guid StudentDatabaseID { get; set; }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.ConstructedResponseClearAllAnnotationsDeviceMessage; }
        }

        /// <summary>
        /// Reads nothing; the message identity alone signals clearing annotations.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }
    }
}
