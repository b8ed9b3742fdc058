/*
 * Carries a single flag, RequestAll, encoded as one byte.
 */
using System.IO;

namespace garviNo.Device.DeviceMessages {
    public class RequestClassesDeviceMessage : DeviceMessageBase {
        public RequestClassesDeviceMessage() {
        }

        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.RequestClasses; }
        }

        public bool RequestAll { get; set; }

        public override void ReadPacket(BinaryReader reader) {
            // Reads a raw byte rather than using ReadBoolean, so only the value 1 counts as true;
            // any other byte, such as 2, gives false.
            var temp = reader.ReadByte();
            this.RequestAll = (temp == 1);
        }

        public override void WritePacket(BinaryWriter writer) {
            WriteBool(writer, this.RequestAll);
        }
    }
}
