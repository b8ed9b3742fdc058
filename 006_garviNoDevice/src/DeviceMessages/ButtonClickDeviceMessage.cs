/*
 * Carries a button press as a fixed six-byte body: the page id and the button id as little-endian
 * 16-bit values, then two extra bytes. ReadPacket and WritePacket use the same field order, so a
 * written message reads back unchanged.
 */
using System;
using System.IO;

namespace garviNo.Device.DeviceMessages {
    public class ButtonClickDeviceMessage : DeviceMessageBase {
        public ButtonClickDeviceMessage() {
            
        }

        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.ButtonClick; }
        }

        public ControlMap.PageId PageId { get; set; }
        public UInt16 ButtonId { get; set; }
        public byte ExtraData1 { get; set; }
        public byte ExtraData2 { get; set; }
        
        public override void ReadPacket(BinaryReader reader) {
            // Any 16-bit value is cast into the enum, even one the enum doesn't name.
            PageId = (ControlMap.PageId) reader.ReadUInt16();
            ButtonId = reader.ReadUInt16();
            ExtraData1 = reader.ReadByte();
            ExtraData2 = reader.ReadByte();
        }

        public override void WritePacket(BinaryWriter writer) {
            writer.Write((UInt16) PageId);
            writer.Write(ButtonId);
            writer.Write(ExtraData1);
            writer.Write(ExtraData2);
        }

        public override string ToString() {
            return string.Concat("Button Click Page Id ",this.PageId," Button Id ",this.ButtonId);
        }
    }
}
