using System;
using System.IO;
using garviNo.Cornerstone.Messaging;

namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// The base class that all device message must inherit from
    /// </summary>
    public abstract class DeviceMessageBase : Message, IDeviceMessage, IMessage
    {
        private static readonly int _kGuidByteLength;

        protected DeviceMessageBase()
        {
        }

        /// <summary>
        /// Takes the GUID length from the runtime once, 16 bytes, so every read takes as many bytes
        /// as ToByteArray writes.
        /// </summary>
        static DeviceMessageBase()
        {
            Guid guid = Guid.Empty;
            _kGuidByteLength = guid.ToByteArray().Length;
        }

        /// <summary>
        /// Gets or sets the device Id that this message pertains to.
        /// </summary>
        public uint DeviceId { get; set; }

        /// <summary>
        /// Gets the unique ID of this message
        /// </summary>
        public abstract DeviceMessageId MessageId { get; }

        /// <summary>
        /// Reads a packet of data from the specified reader and loads the information
        /// into the current instance
        /// </summary>
        /// <param name="reader">The reader to use</param>
        public abstract void ReadPacket(BinaryReader reader);

        /// <summary>
        /// Writes a packet of data containing all the information from the current
        /// instance into the specified writer.
        /// </summary>
        /// <param name="writer">The writer to use</param>
        public abstract void WritePacket(BinaryWriter writer);

        /// <summary>
        /// Reads a GUID from the provided stream using the current guid format
        /// of the .net runtime.
        /// </summary>
        /// <param name="reader">The reader to use</param>
        /// <returns>The guid read</returns>
        protected Guid ReadGuid(BinaryReader reader)
        {
            // On a short stream ReadBytes returns fewer bytes, and the Guid constructor then
            // throws because it needs exactly 16.
            byte[] buffer = reader.ReadBytes(_kGuidByteLength);
            // The byte order matches ToByteArray, so WriteGuid and ReadGuid round-trip on the same
            // runtime format.
            return new Guid(buffer);
        }

        /// <summary>
        /// Writes a boolean value to a binary stream
        /// </summary>
        /// <param name="writer">The writer to use</param>
        /// <param name="value">The value to write</param>
        protected void WriteBool(BinaryWriter writer, bool value)
        {
            // Booleans are written as one byte, 1 or 0, which is the form subclasses such as
            // ConnectedDeviceMessage compare against 1 when reading.
            if (value)
            {
                writer.Write((byte)1);
            }
            else
            {
                writer.Write((byte)0);
            }
        }

        /// <summary>
        /// Writes a guid to the stream with the correct GUID format
        /// </summary>
        /// <param name="writer">The writer to use</param>
        /// <param name="guid">The guid to write</param>
        protected void WriteGuid(BinaryWriter writer, Guid guid)
        {
            // Writes raw bytes with no length prefix; ReadGuid relies on the fixed 16-byte length.
            writer.Write(guid.ToByteArray());
        }
    }
}
