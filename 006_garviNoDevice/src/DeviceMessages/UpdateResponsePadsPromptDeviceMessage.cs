using System.IO;

namespace garviNo.Device.DeviceMessages {
    /// <summary>
    /// Represents a message that notifies the client, typically a mobile device, whether not a
    /// response pad should be added or updated.
    /// </summary>
    public class UpdateResponsePadsPromptDeviceMessage : DeviceMessageBase {

        /// <summary>
        /// ctor.
        /// </summary>
        public UpdateResponsePadsPromptDeviceMessage() {
        }

        /// <summary>
        /// Device Message ID (UpdateResponsePads)
        /// </summary>
        public override DeviceMessageId MessageId {
            get { return DeviceMessageId.UpdateResponsePadsPrompt; }
        }

        /// <summary>
        /// Get/Set whether this message is a result message to the client from the product.
        /// The default behavior is that this message is coming from the server device and
        /// the server host product.
        /// </summary>
        public bool IsResultMessage { get; set; }

        /// <summary>
        /// Get/Set whether the mobile device should update the response pads or not. This
        /// is the only parameter of this message that matters when "IsResult" is true.
        /// </summary>
        public bool Update { get; set; }

        /// <summary>
        /// Read a packet from the specified reader.
        /// </summary>
        /// <param name="reader"></param>
        public override void ReadPacket(BinaryReader reader) {
            // Both flags are one byte each and only 1 reads as true; when IsResultMessage is true,
            // only Update is meaningful.
            this.IsResultMessage = (reader.ReadByte() == 1);
            this.Update = (reader.ReadByte() == 1);
        }

        /// <summary>
        /// Write a packet that represents the message to the specified writer.
        /// </summary>
        /// <param name="writer"></param>
        public override void WritePacket(BinaryWriter writer) {
            // The result flag is written first, so the receiver knows how to read Update before it
            // reaches it.
            WriteBool(writer, this.IsResultMessage);
            WriteBool(writer, this.Update);
        }
    } // UpdateResponsePadsPromptDeviceMessage
}
