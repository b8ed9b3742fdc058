using System.Text;
using garviNo.Cornerstone.Utility;
using Xunit;

namespace Tests.Cornerstone
{
    public class UtilityTests
    {
        [Fact]
        public void DeflateAndZlibBuffersDecompress()
        {
            byte[] data = Encoding.UTF8.GetBytes(new string('a', 500) + "classroom");

            byte[] deflated = Compression.Compress(data);
            Assert.True(deflated.Length < data.Length);
            Assert.Equal(data, Compression.Decompress(deflated, data.Length));

            byte[] zlib = Ionic.Zlib.ZlibStream.CompressBuffer(data);
            Assert.Equal(data, Compression.DecompressZLib(zlib));
        }

        [Fact]
        public void SortedSetKeepsOrderAndRejectsDuplicates()
        {
            EISet<int> set = new EISet<int>();
            Assert.True(set.Add(5));
            set.UnionWith(new[] { 1, 9, 5 });
            Assert.False(set.Add(9));
            set.ExceptWith(new[] { 9 });

            Assert.Equal(new[] { 1, 5 }, set);
            Assert.True(set.IsSubsetOf(new[] { 1, 5, 7 }));
        }
    }
}
