/*
 * Encodes a 128x96 bitmap with QuadtreeTranscoder and decodes it into a second bitmap with
 * QuadtreeRawDecoder. The transcoder keeps the last frame it encoded: the first frame sends
 * everything, a small change sends under a tenth as much and bounds the changed region, and an
 * unchanged frame sends nothing. The decoder updates the device bitmap in place, so it must
 * receive each frame in order.
 */
using System.Drawing;
using garviNo.Video;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>The video frames sent to devices: only what changed travels, and the device's picture follows.</summary>
    public class VideoTranscoderTests
    {
        [Fact]
        public void OnlyTheChangedBlocksAreSentAndTheDevicePictureFollows()
        {
            var transcoder = new QuadtreeTranscoder();
            var decoder = new QuadtreeRawDecoder();
            using (var screen = new Bitmap(128, 96))
            using (var device = new Bitmap(128, 96))
            {
                using (var g = Graphics.FromImage(screen)) g.Clear(Color.White);
                // No frame has been encoded yet, so the whole white picture is sent.
                EncodedFrame first = transcoder.EncodeImage(screen, Rectangle.Empty, true);
                Assert.True(first.HasData);
                decoder.Decode(first.Buffer, first.BufferLength, device);
                Assert.Equal(Color.White.ToArgb(), device.GetPixel(100, 80).ToArgb());

                // The red square covers pixels 40 to 45 on each axis, and the reported bounds must
                // take in 40 through 46.
                using (var g = Graphics.FromImage(screen)) g.FillRectangle(Brushes.Red, 40, 40, 6, 6);
                EncodedFrame change = transcoder.EncodeImage(screen, Rectangle.Empty, true);
                Assert.True(change.HasData);
                // Only the blocks around the square change, so the frame must be under a tenth of
                // the first frame's length.
                Assert.True(change.BufferLength < first.BufferLength / 10);
                Assert.True(change.MinX <= 40 && change.MaxX >= 46 && change.MinY <= 40 && change.MaxY >= 46);
                decoder.Decode(change.Buffer, change.BufferLength, device);
                Assert.Equal(Color.Red.ToArgb(), device.GetPixel(42, 42).ToArgb());

                // Encoding the same picture a third time produces no data.
                Assert.False(transcoder.EncodeImage(screen, Rectangle.Empty, true).HasData);
            }
        }
    }
}
