/*
 * Builds and parses a host advertisement packet. The packet holds an eight-byte sentinel, then the
 * name, host name, version strings, a flag byte, the desktop id and a trailing filler string.
 * ReadPacket accepts the packet only when the sentinel matches, and then it sets IsValid.
 * Otherwise it consumes just those eight bytes and leaves the other fields at their defaults. The
 * constructor copies the static GlobalSteamPunkVersion, so that field should be set before
 * messages are built for sending.
 */
using System;
using System.IO;

namespace garviNo.Device.DeviceMessages
{
    public class SteamPunkAdvertisementDeviceMessage : DeviceMessageBase
    {
        /// <summary>
        /// Written and read as a full ulong, which is eight bytes in BinaryWriter's little-endian
        /// layout.
        /// </summary>
        private const ulong sentinel = 0xBEEFF00DUL;

        public const string CurrentMessageVersion = "3";

        public static string GlobalSteamPunkVersion;

        /// <summary>
        /// Bits combine, for example StickerRequired | JoinCodeRequired gives 5.
        /// </summary>
        [Flags]
        public enum MessageFlag : byte
        {
            None = 0,
            StickerRequired = 1,
            PadIdRequired = 2,
            JoinCodeRequired = 4,
            //Both class and test are running will report as a class
            ClassOrTestRunning = 8,
            GuestSessionEnabled = 16,
            AllowStudentApp = 32
        }

        /// <summary>
        /// Initializes a new instance of the SteamPunkAdvertisementDeviceMessage class
        /// </summary>
        public SteamPunkAdvertisementDeviceMessage()
        {
            MessageVersion = CurrentMessageVersion;
            // If GlobalSteamPunkVersion is null here, WritePacket will throw, because BinaryWriter
            // rejects null strings.
            SteamPunkVersion = GlobalSteamPunkVersion;
            Name = string.Empty;
            HostName = string.Empty;
            DesktopID = string.Empty;
        }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.SteamPunkAdvertisementDeviceMessage; }
        }

        public bool IsValid { get; set; }

        public string Name { get; set; }

        public string HostName { get; set; }

        public string SteamPunkVersion { get; set; }

        public string MessageVersion { get; set; }

        /// <summary>
        /// Holds MessageFlag bits as a raw byte.
        /// </summary>
        public byte MessageFlags { get; set; }

        /// <summary>
        /// Gets or sets the device's Desktop id specified by the user.
        /// </summary>
        /// <value>
        /// The device's Desktop id specified by the user.
        /// </value>
        public string DesktopID { get; set; }

        public override void ReadPacket(BinaryReader reader)
        {
            // A packet shorter than eight bytes throws EndOfStreamException here.
            ulong temp = reader.ReadUInt64();

            if (temp == sentinel)
            {
                IsValid = true;
                Name = reader.ReadString();
                HostName = reader.ReadString();
                SteamPunkVersion = reader.ReadString();
                MessageVersion = reader.ReadString();
                MessageFlags = reader.ReadByte();
                DesktopID = reader.ReadString();
                // Consumes the filler string so the reader ends after the whole packet.
                reader.ReadString(); //read the unused message
            }
        }

        public override void WritePacket(BinaryWriter writer)
        {
            writer.Write(sentinel);
            writer.Write(Name);
            writer.Write(HostName);
            writer.Write(SteamPunkVersion);
            writer.Write(MessageVersion);
            writer.Write(MessageFlags);
            writer.Write(DesktopID);
            // Filler text that ReadPacket reads and discards.
            writer.Write("Message must be a minimum of 32 bytes");
        }

        public override string ToString()
        {
            return string.Format("[SteamPunkAdvertisementDeviceMessage: MessageId={0}, Name={1}, HostName={2}, SteamPunkVersion={3}, MessageVersion={4}, DesktopID={5}]",
                MessageId,
                Name,
                HostName,
                SteamPunkVersion,
                MessageVersion,
                DesktopID);
        }
    }
}
