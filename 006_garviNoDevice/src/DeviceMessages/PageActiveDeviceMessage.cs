/*
 * Sends which page is active as one field: the PageId travels as an unsigned 16-bit value, so the
 * packet body is exactly two bytes.
 */
using static garviNo.Device.ControlMap;
using System;
using System.IO;

namespace garviNo.Device.DeviceMessages {
    public class PageActiveDeviceMessage : DeviceMessageBase {
        public PageActiveDeviceMessage() {
        }

        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.PageActive; }
        }

        public PageId PageId { get; set; }

        public override void ReadPacket(BinaryReader reader) {
            // The cast back mirrors WritePacket's narrowing to UInt16.
            this.PageId = (PageId)reader.ReadUInt16();
        }

        public override void WritePacket(BinaryWriter writer) {
            writer.Write((UInt16)this.PageId);
        }

    } // PageActiveDeviceMessage
}
