/*
 * Builds an item-summary report packet with DeviceMessenger.BuildPacket and reads it back with
 * protobuf-net. The check confirms that its scalar fields and nested item list survive.
 */
using System.Collections.Generic;
using System.IO;
using garviNo.Cornerstone.Services.ServiceModel.Starfish;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Xunit;

namespace Tests.Devices
{
    public class ReportMessageTests
    {
        /// <summary>A report for the presenter device goes out as protobuf with its data-contract items.</summary>
        [Fact]
        public void ItemSummaryReportPacketCarriesItsItems()
        {
            DeviceTestContainer.Ensure();
            var msg = new ItemSummaryReportDeviceMessage { ClassSize = 4, ClassAverageText = "75%", Data = new List<ItemSummaryItemDTO> { new ItemSummaryItemDTO { QuestionNumber = 2, TotalCorrect = 3 } } };
            byte[] packet = DeviceMessenger.BuildPacket(msg);
            // The protobuf body starts after the packet's first five bytes, so only the rest of
            // the array is deserialized.
            var back = (ItemSummaryReportDeviceMessage)ProtoBuf.Meta.RuntimeTypeModel.Default.Deserialize(new MemoryStream(packet, 5, packet.Length - 5), null, typeof(ItemSummaryReportDeviceMessage));
            Assert.Equal(4, back.ClassSize);
            Assert.Equal("75%", back.ClassAverageText);
            Assert.Equal(3, back.Data[0].TotalCorrect);
        }
    }
}
