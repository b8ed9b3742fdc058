/*
 * Round-trips a TagInfo through DataContractSerializer in memory and checks that the payload bytes
 * and a location field come back equal.
 */
using System.IO;
using System.Runtime.Serialization;
using garviNo.TagBase;
using Xunit;

namespace Tests
{
    public class TagInfoTests
    {
        [Fact]
        public void TagInfoTravelsThroughTheDataContractSerializer()
        {
            var info = new TagInfo { Payload = new byte[] { 1, 2, 3 }, LocationX = 10, LocationY = 20, EstimatedWidth = 30 };
            var serializer = new DataContractSerializer(typeof(TagInfo));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, info);
            // Writing leaves the stream at its end, so the stream must be rewound before
            // ReadObject can see the data.
            stream.Position = 0;
            var back = (TagInfo)serializer.ReadObject(stream);
            Assert.Equal(info.Payload, back.Payload);
            Assert.Equal(20, back.LocationY);
        }
    }
}
