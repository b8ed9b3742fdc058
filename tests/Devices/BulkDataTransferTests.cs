using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using garviNo.Cornerstone.Utility;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Ionic.Zip;
using Xunit;

namespace Tests.Devices
{
    public class BulkDataTransferTests
    {
        /// <summary>
        /// A folder of question content goes to a device as a zip cut into LZF-compressed packets; the device
        /// reads each packet back, decompresses and joins them, and finds the files in the zip.
        /// </summary>
        [Fact]
        public void FolderArrivesAsZipInCompressedPackets()
        {
            DeviceTestContainer.Ensure();
            string dir = Path.Combine(Path.GetTempPath(), "bulk-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Noise does not zip smaller, so the archive spans three 100 KB packets.
                var big = new byte[250 * 1024];
                new Random(3).NextBytes(big);
                File.WriteAllBytes(Path.Combine(dir, "q1.png"), big);
                File.WriteAllText(Path.Combine(dir, "q2.html"), "<p>Which is larger, 3 or 5?</p>");

                var packets = new List<byte[]>();
                var id = Guid.NewGuid();
                BulkDataDeviceMessage.TransferFiles(BulkDataDeviceMessage.ContentBelongsTo.ActiveTest, id, dir, 1,
                    (device, msg) => { packets.Add(DeviceMessenger.BuildPacket(msg)); return true; });

                Assert.Equal(3, packets.Count);
                var zip = new MemoryStream();
                var lzf = new LZF();
                foreach (byte[] packet in packets)
                {
                    Assert.Equal((byte)DeviceMessageId.BulkDataDeviceMessage, packet[0]);
                    var msg = new BulkDataDeviceMessage();
                    using (var reader = new BinaryReader(new MemoryStream(packet, 5, packet.Length - 5)))
                    {
                        msg.ReadPacket(reader);
                    }
                    Assert.Equal(id, msg.DataID);
                    Assert.Equal(packets.Count, msg.TotalPackets);
                    var plain = new byte[100 * 1024];
                    int n = lzf.Decompress(msg.DataBuffer, msg.DataLength, plain, plain.Length);
                    Assert.True(n > 0);
                    zip.Write(plain, 0, n);
                }

                zip.Position = 0;
                using (var archive = ZipFile.Read(zip))
                {
                    var names = archive.Entries.Select(e => e.FileName).OrderBy(x => x).ToList();
                    Assert.Equal(new[] { "q1.png", "q2.html" }, names);
                    var content = new MemoryStream();
                    archive["q1.png"].Extract(content);
                    Assert.Equal(big, content.ToArray());
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A device reuses one message for the packets of a transfer, and the network hands each packet over in
        /// pieces: the second packet is still read whole, with its owner after the data.
        /// </summary>
        [Fact]
        public void ReusedMessageReadsAPacketThatArrivesInPieces()
        {
            DeviceTestContainer.Ensure();
            var random = new Random(5);
            var msg = new BulkDataDeviceMessage();
            foreach (int piece in new[] { int.MaxValue, 1000 })
            {
                var data = new byte[3000];
                random.NextBytes(data);
                byte[] packet = DeviceMessenger.BuildPacket(new BulkDataDeviceMessage { DataID = Guid.NewGuid(), Name = "q1.zip", DataLength = data.Length,
                    PacketNumber = 1, TotalPackets = 1, DataBuffer = data, ContentOwner = BulkDataDeviceMessage.ContentBelongsTo.VerbalSession });
                using (var reader = new BinaryReader(new Pieces(new MemoryStream(packet, 5, packet.Length - 5), piece)))
                {
                    msg.ReadPacket(reader);
                }
                Assert.Equal(data, msg.DataBuffer);
                Assert.Equal(BulkDataDeviceMessage.ContentBelongsTo.VerbalSession, msg.ContentOwner);
            }
        }

        /// <summary>A stream that hands over at most the given number of bytes a read, as a network stream may.</summary>
        private sealed class Pieces : Stream
        {
            private readonly Stream inner;
            private readonly int most;
            public Pieces(Stream inner, int most) { this.inner = inner; this.most = most; }
            public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, Math.Min(count, most)); }
            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
