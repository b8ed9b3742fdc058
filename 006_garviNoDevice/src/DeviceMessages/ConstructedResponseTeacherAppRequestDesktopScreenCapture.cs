/*
 * Defines a device message with no fields of its own, so its packet body is empty and only its
 * MessageId tells it apart.
 */
using System.IO;
using garviNo.Cornerstone.Messaging;
using ProtoBuf;

namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// Represents the is the response message to the DesktopScreenCaptureRequest.
    /// </summary>
    [ProtoContract]
    public class ConstructedResponseTeacherAppRequestDesktopScreenCapture : DeviceMessageBase, IProtoBufSerialization
    {
        public ConstructedResponseTeacherAppRequestDesktopScreenCapture()
        {

        }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.ConstructedResponseTeacherAppRequestDesktopScreenCapture; }
        }

        /// <summary>
        /// Reads nothing, so the reader's position is left where the caller put it.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }
    }
}
