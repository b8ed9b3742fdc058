/*
 * Checks that tags made by SpectrumTagProcessor and CueTagProcessor are found again, with the same
 * payload, once drawn onto a white screen. It also checks that a plain white bitmap yields no tag
 * and that ScreenGrabber returns a non-empty bitmap. OnScreen places each created tag inside a
 * larger white canvas, and FindTags then searches that canvas as it would a real screen.
 */
using System.Drawing;
using garviNo.TagDetection;
using Xunit;

namespace Tests.ExamView
{
    /// <summary>
    /// xUnit runs test classes that share a named collection one after another, so these drawing
    /// tests never run alongside the others in the Drawing collection.
    /// </summary>
    [Collection("Drawing")]
    public class TagDetectionTests
    {
        /// <summary>
        /// Pads the tag with white: 240 extra pixels of width and 40 of height, with the tag at
        /// (30, 20). A 100x20 tag gives a 340x60 screen with 30 pixels on the left, 210 on the
        /// right and 20 above and below. The caller owns the returned bitmap; the tag passed in is
        /// left undisposed.
        /// </summary>
        private static Bitmap OnScreen(Bitmap tag)
        {
            var screen = new Bitmap(tag.Width + 240, tag.Height + 40);
            using (var g = Graphics.FromImage(screen))
            {
                g.Clear(Color.White);
                g.DrawImage(tag, 30, 20, tag.Width, tag.Height);
            }
            return screen;
        }

        [Fact]
        public void SpectrumTagIsFoundAgainWithItsPayload()
        {
            var processor = new SpectrumTagProcessor();
            byte[] payload = { 7, 0, 200, 42, 255, 1, 99 };
            using (var screen = OnScreen(processor.CreateTag(payload, Color.White)))
            {
                // The second argument is false in every call here.
                var tags = processor.FindTags(screen, false);
                Assert.Single(tags);
                Assert.Equal(payload, tags[0].Payload);
            }
        }

        [Fact]
        public void SpectrumFindsNoTagInAPlainBitmap()
        {
            using (var screen = new Bitmap(300, 60))
            {
                using (var g = Graphics.FromImage(screen)) g.Clear(Color.White);
                // SpectrumTagProcessor reports "nothing found" as null. CueTagProcessor reports it
                // as an empty array (see the Cue test below), so each assert follows its own
                // processor's contract.
                Assert.Null(new SpectrumTagProcessor().FindTags(screen, false));
            }
        }

        [Fact]
        public void TwoWrappedSpectrumTagsOneAboveTheOtherAreBothFound()
        {
            // The 48-pixel width limit is applied to ten-byte payloads. The two tags are drawn 100
            // pixels apart (y 20 and 120), and exactly two results are expected, so neither tag
            // may be merged with the other or split.
            var processor = new SpectrumTagProcessor { MaximumTagWidthInPixels = 48 };
            using (Bitmap upper = processor.CreateTag(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, Color.White))
            using (Bitmap lower = processor.CreateTag(new byte[] { 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 }, Color.White))
            using (var screen = new Bitmap(300, 200))
            {
                using (var g = Graphics.FromImage(screen))
                {
                    g.Clear(Color.White);
                    g.DrawImage(upper, 30, 20, upper.Width, upper.Height);
                    g.DrawImage(lower, 30, 120, lower.Width, lower.Height);
                }
                Assert.Equal(2, processor.FindTags(screen, false).Length);
            }
        }

        [Fact]
        public void CueTagIsFoundAgainWithItsPayload()
        {
            var processor = new CueTagProcessor();
            byte[] payload = { 42, 0, 255, 7, 19, 128, 3, 200, 64, 1 };
            using (var screen = OnScreen(processor.CreateTag(payload, Color.White)))
            {
                var tags = processor.FindTags(screen, false);
                Assert.Single(tags);
                Assert.Equal(payload, tags[0].Payload);
                // 30 is the x offset that OnScreen draws the tag at, so the reported location must
                // be the tag's left edge on the screen.
                Assert.Equal(30, tags[0].LocationX);
            }
        }

        [Fact]
        public void CueFindsNoTagInAPlainBitmap()
        {
            using (var screen = new Bitmap(300, 60))
            {
                using (var g = Graphics.FromImage(screen)) g.Clear(Color.White);
                Assert.Empty(new CueTagProcessor().FindTags(screen, false));
            }
        }

        [Fact]
        public void TheScreenIsGrabbedAtItsSize()
        {
            // Grabs with the Unix platform type and reads the static NumberScreens only after the
            // grab.
            using (Bitmap grabbed = new ScreenGrabber(PlatformType.Unix).GrabBitmap())
            {
                Assert.True(ScreenGrabber.NumberScreens >= 1);
                Assert.True(grabbed.Width > 0 && grabbed.Height > 0);
            }
        }
    }
}
