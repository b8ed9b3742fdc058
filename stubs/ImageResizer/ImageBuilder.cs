// Stand-in for ImageResizer.ImageBuilder (outside image library, not served by any registry):
// reads an image file, scales it down to fit the settings' bounds keeping its proportions, and
// writes it in the requested format with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace ImageResizer
{
    public class ImageBuilder
    {
        private static readonly ImageBuilder _current = new ImageBuilder();

        public static ImageBuilder Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Images already inside the bounds keep their size; they are only re-encoded.
        /// </summary>
        public void Build(string sourcePath, string destinationPath, ResizeSettings settings)
        {
            // Only MaxWidth, MaxHeight, Format and Quality are read from the settings in this
            // stub; the library's other resize settings, such as Width, Height, Mode or Scale, are
            // ignored here.
            using (Image source = Image.FromFile(sourcePath))
            {
                Size size = FitInside(source.Size, settings.MaxWidth, settings.MaxHeight);
                using (Bitmap dest = new Bitmap(size.Width, size.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(dest))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = SmoothingMode.HighQuality;
                        graphics.DrawImage(source, 0, 0, size.Width, size.Height);
                    }
                    Save(dest, destinationPath, FormatOf(settings.Format, source.RawFormat), settings.Quality);
                }
            }
        }

        private static Size FitInside(Size size, int maxWidth, int maxHeight)
        {
            double scale = 1.0;
            if (maxWidth > 0 && size.Width > maxWidth)
                scale = Math.Min(scale, (double)maxWidth / size.Width);
            if (maxHeight > 0 && size.Height > maxHeight)
                scale = Math.Min(scale, (double)maxHeight / size.Height);
            return new Size(Math.Max(1, (int)Math.Round(size.Width * scale)), Math.Max(1, (int)Math.Round(size.Height * scale)));
        }

        private static ImageFormat FormatOf(string format, ImageFormat sourceFormat)
        {
            switch ((format ?? string.Empty).ToLowerInvariant())
            {
                case "jpg":
                case "jpeg":
                    return ImageFormat.Jpeg;
                case "png":
                    return ImageFormat.Png;
                case "gif":
                    return ImageFormat.Gif;
                case "bmp":
                    return ImageFormat.Bmp;
                default:
                    return sourceFormat.Equals(ImageFormat.MemoryBmp) ? ImageFormat.Png : sourceFormat;
            }
        }

        private static void Save(Bitmap image, string path, ImageFormat format, int quality)
        {
            if (format.Equals(ImageFormat.Jpeg))
            {
                ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                using (EncoderParameters parameters = new EncoderParameters(1))
                {
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Max(0, Math.Min(100, quality)));
                    image.Save(path, codec, parameters);
                }
            }
            else
            {
                image.Save(path, format);
            }
        }
    }
}
