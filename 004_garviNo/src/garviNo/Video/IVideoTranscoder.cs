using System.Drawing;

namespace garviNo.Video
{
    /// <summary>
    /// Encodes successive frames for one receiver, sending only what changed since the frames the
    /// receiver already has.
    /// </summary>
    public interface IVideoTranscoder
    {
        /// <summary>
        /// Encodes the part of image inside viewBox, or the whole image when isFullFrame is set.
        /// </summary>
        EncodedFrame EncodeImage(Bitmap image, Rectangle viewBox, bool isFullFrame);
    }
}
