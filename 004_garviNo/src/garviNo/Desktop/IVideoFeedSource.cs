/*
 * Declares capturing a video frame as a Bitmap, whole or within a rectangle.
 */
namespace garviNo.Desktop
{
    using System.Drawing;

    public interface IVideoFeedSource
    {
        Bitmap CaptureVideoFrame();
        Bitmap CaptureVideoFrame(Rectangle rect);
    }
}
