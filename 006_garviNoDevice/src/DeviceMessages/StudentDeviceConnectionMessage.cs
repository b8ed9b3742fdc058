/*
 * Reports a change in connected student devices as an eight-byte body: the count as a 32-bit
 * signed value, then the event type. Writing casts the event to int and reading to uint, so both
 * sides use the same four bytes.
 */
using System.IO;
using System.Timers;

namespace garviNo.Device.DeviceMessages
{
    public class StudentDeviceConnectionMessage : DeviceMessageBase
    {
        public StudentDeviceConnectionMessage() { }

        public int NumberOfConnectedStudentDevices { get; set; }
        public StudentDeviceConnectionEventType ConnectionEventType { get; set; }

        public override DeviceMessageId MessageId { get { return DeviceMessageId.StudentDeviceConnection; } }

        public override void ReadPacket(BinaryReader reader) {
            NumberOfConnectedStudentDevices = reader.ReadInt32();
            ConnectionEventType = (StudentDeviceConnectionEventType) reader.ReadUInt32();
        }

        public override void WritePacket(BinaryWriter writer) {
            writer.Write(NumberOfConnectedStudentDevices);
            writer.Write((int) ConnectionEventType);
        }
    }
}
