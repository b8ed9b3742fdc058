using System.Drawing;
using garviNo.Desktop;

namespace Tests.Flow
{
    /// <summary>The screen an impromptu question grabs: a small blank picture.</summary>
    public sealed class ClassroomScreen : IVideoFeedSource
    {
        public Bitmap CaptureVideoFrame()
        {
            return new Bitmap(64, 48);
        }

        public Bitmap CaptureVideoFrame(Rectangle rect)
        {
            return new Bitmap(rect.Width, rect.Height);
        }
    }
}
