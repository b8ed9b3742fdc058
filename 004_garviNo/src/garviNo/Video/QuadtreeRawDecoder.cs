/*
 * Reads the block stream of one frame and paints each block's pixels into the target bitmap at its
 * stored position. Blocks repeat until the first length bytes of the buffer are used up, and
 * pixels outside every block keep what the bitmap already held.
 */
using System.Drawing;
using System.IO;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Video
{
    /// <summary>
    /// Applies frames written by QuadtreeTranscoder onto the receiver's picture.
    /// </summary>
    public class QuadtreeRawDecoder
    {
        /// <summary>
        /// When set, blocks carry one palette index per pixel instead of three colour bytes; the
        /// encoder and the decoder must agree.
        /// </summary>
        public static bool UseColorQuantizer = false;

        public void Decode(byte[] buffer, int length, Bitmap target)
        {
            // Resolved once per call. The static flag is read here, so it must match the encoder's
            // setting for the whole frame.
            IColorQuantizer quantizer = UseColorQuantizer ? ApplicationContainer.Instance.ResolveConcrete<IColorQuantizer>() : null;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer, 0, length)))
            {
                // Example: a 2 by 2 block takes 8 header bytes plus 12 pixel bytes, or plus 4 with
                // the quantizer. A stream shorter than its headers promise makes ReadByte throw an
                // end-of-stream exception.
                while (reader.BaseStream.Position < length)
                {
                    int x = reader.ReadUInt16();
                    int y = reader.ReadUInt16();
                    int width = reader.ReadUInt16();
                    int height = reader.ReadUInt16();
                    for (int row = 0; row < height; row++)
                    {
                        for (int column = 0; column < width; column++)
                        {
                            byte red, green, blue;
                            if (quantizer != null)
                            {
                                quantizer.GetColor(reader.ReadByte(), out red, out green, out blue);
                            }
                            else
                            {
                                red = reader.ReadByte();
                                green = reader.ReadByte();
                                blue = reader.ReadByte();
                            }

                            target.SetPixel(x + column, y + row, Color.FromArgb(red, green, blue));
                        }
                    }
                }
            }
        }
    }
}
