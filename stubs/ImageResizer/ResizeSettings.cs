// Stand-in for ImageResizer.ResizeSettings (outside image library, not served by any registry):
// the bounds, JPEG quality and output format of one resize.
namespace ImageResizer
{
    /// <summary>
    /// A bound of 0 or less means no limit on that side; Quality is the JPEG quality, 0-100.
    /// </summary>
    public class ResizeSettings
    {
        public ResizeSettings()
        {
            Quality = 90;
        }

        public int MaxWidth { get; set; }

        public int MaxHeight { get; set; }

        public int Quality { get; set; }

        /// <summary>
        /// Output format by extension name ("jpg", "png", ...); empty keeps the source format.
        /// </summary>
        public string Format { get; set; }
    }
}
