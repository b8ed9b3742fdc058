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
    }
}
