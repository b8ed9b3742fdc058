/*
 * Carries six connection-status flags for a device and serializes them as six bytes, one byte per
 * flag, in a fixed order that ReadPacket and WritePacket must share.
 */
using System.IO;

namespace garviNo.Device.DeviceMessages
{
    public class ConnectedDeviceMessage : DeviceMessageBase
    {
        /// <summary>
        /// IsCompatibleVersion starts true; the other flags start false.
        /// </summary>
        public ConnectedDeviceMessage()
        {
            IsCompatibleVersion = true;
            TeacherAlreadyConnected = false;
        }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.Connected; }
        }

        public bool IsConnected { get; set; }

        public bool MinSystemRequirementsMet { get; set; }

        public bool SRSReceiverFound { get; set; }

        public bool SessionActive { get; set; }

        public bool IsCompatibleVersion { get; set; }

        public bool TeacherAlreadyConnected { get; set; }

        public override void ReadPacket(BinaryReader reader)
        {
            // Only a byte of exactly 1 reads as true, so a stray 2 or 255 becomes false.
            TeacherAlreadyConnected = reader.ReadByte() == 1;
            IsCompatibleVersion = reader.ReadByte() == 1;
            IsConnected = reader.ReadByte() == 1;
            SRSReceiverFound = reader.ReadByte() == 1;
            MinSystemRequirementsMet = reader.ReadByte() == 1;
            SessionActive = reader.ReadByte() == 1;
        }

        public override void WritePacket(BinaryWriter writer)
        {
            // WriteBool emits 1 or 0, and this order must match ReadPacket.
            WriteBool(writer, TeacherAlreadyConnected);
            WriteBool(writer, IsCompatibleVersion);
            WriteBool(writer, IsConnected);
            WriteBool(writer, SRSReceiverFound);
            WriteBool(writer, MinSystemRequirementsMet);
            WriteBool(writer, SessionActive);
        }
    }
}
