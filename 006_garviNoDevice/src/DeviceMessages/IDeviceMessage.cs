/*
 * Contract for device messages: a settable device id, a fixed message id, and paired byte-level
 * read and write methods.
 */
using System.IO;
using garviNo.Cornerstone.Messaging;

namespace garviNo.Device.DeviceMessages
{
    public interface IDeviceMessage : IMessage
    {
        uint DeviceId { get; set; }
        DeviceMessageId MessageId { get; }
        void ReadPacket(BinaryReader reader);
        void WritePacket(BinaryWriter wrier);
    }
}
