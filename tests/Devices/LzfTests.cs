/*
 * Round-trips byte arrays through LZF. RoundTrip compresses into an oversized buffer, decompresses
 * into a buffer sized to the input and returns the result. The facts check three cases: repetitive
 * text shrinks, random data with a long run survives, and Compress reports 0 when its output
 * cannot fit.
 */
using System;
using System.Text;
using garviNo.Cornerstone.Utility;
using Xunit;

namespace Tests.Devices
{
    public class LzfTests
    {
        private static byte[] RoundTrip(byte[] data, out int compressedLength)
        {
            var lzf = new LZF();
            // Four times the input plus 16 leaves room for data that grows instead of shrinking,
            // such as the random bytes below, so Compress does not run out of space here.
            var compressed = new byte[data.Length * 4 + 16];
            compressedLength = lzf.Compress(data, data.Length, compressed, compressed.Length);
            Assert.True(compressedLength > 0);
            var restored = new byte[data.Length];
            Assert.Equal(data.Length, lzf.Decompress(compressed, compressedLength, restored, restored.Length));
            return restored;
        }

        [Fact]
        public void RepetitiveDataShrinksAndComesBack()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < 400; i++) sb.Append("question ").Append(i % 7).Append(" answer B; ");
            byte[] data = Encoding.ASCII.GetBytes(sb.ToString());
            int len;
            Assert.Equal(data, RoundTrip(data, out len));
            // The text is 400 copies of a 21-byte phrase whose digit takes only 7 values, 8400
            // bytes in all, so the compressed length must stay under 2800.
            Assert.True(len < data.Length / 3);
        }

        [Fact]
        public void NoisyDataAndLongRunsComeBack()
        {
            var rnd = new Random(5);
            var data = new byte[20000];
            rnd.NextBytes(data);
            for (int i = 9000; i < 12000; i++) data[i] = 0x41;   // a run longer than one back-reference
            int len;
            Assert.Equal(data, RoundTrip(data, out len));
        }

        [Fact]
        public void CompressReportsZeroWhenOutputIsTooSmall()
        {
            var data = new byte[256];
            new Random(1).NextBytes(data);
            Assert.Equal(0, new LZF().Compress(data, data.Length, new byte[100], 100));
        }
    }
}
