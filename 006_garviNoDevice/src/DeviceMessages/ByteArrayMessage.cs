using System.IO;
using garviNo.Cornerstone.Utility;

namespace garviNo.Device.DeviceMessages
{

	/// <summary>
	/// a data-carrier type of device message really useful for firmware testing
	/// </summary>
    public class ByteArrayMessage : DeviceMessageBase
    {
        public ByteArrayMessage() { } 

        private byte[] payload { get; set; }

        /// <inheritdoc />
		public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.ByteArrayMessage; }
        }

		/// <summary>
		/// set the data that will be carried direciton to device 
		/// </summary>
		/// <param name="bytes">the payload bytes</param>
        public void setPayload(byte[] bytes)
        {
            payload = bytes;
        }

		/// <summary>
		/// get the data that will be carried direciton to device 
		/// </summary>
		public byte[] getPayload()
		{
			return payload;
		}

        /// <inheritdoc />
        public override void ReadPacket(BinaryReader reader)
        {
            // Incoming packets are always read as exactly 64 bytes, fewer only if the stream ends.
            this.payload = reader.ReadBytes(64);
        }

        /// <inheritdoc />
        public override void WritePacket(BinaryWriter writer)
        {
            // Writes the whole payload with no length prefix, so its size need not be 64 on the
            // way out; a null payload throws here.
            writer.Write(this.payload);
        }
    }
}
