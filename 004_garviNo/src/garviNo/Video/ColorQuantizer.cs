/*
 * Maps 24-bit colours to one of 256 palette indices and back, using two tables loaded from files.
 * One is a 768-byte palette of red, green, blue triples, the other a 32768-byte map indexed by the
 * top five bits of each channel. Until they are loaded, both tables are all zeros, so every lookup
 * gives 0.
 */
using System;
using System.IO;

namespace garviNo.Video
{
    /// <summary>
    /// Palette lookup through a precomputed map of 5-bit colours.
    /// </summary>
    public class ColorQuantizer : IColorQuantizer
    {
        private const int MapSize = 32 * 32 * 32;

        private byte[] palette = new byte[256 * 3];
        private byte[] map = new byte[MapSize];

        public void LoadPalette(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            if (data.Length != palette.Length)
            {
                throw new InvalidDataException("A palette holds 256 RGB entries: " + path);
            }

            // A file of any other length throws before this line, so the old palette stays in
            // place.
            palette = data;
        }

        public void LoadMap(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            if (data.Length != MapSize)
            {
                throw new InvalidDataException("A colour map holds 32768 entries: " + path);
            }

            map = data;
        }

        public byte Quantize(byte red, byte green, byte blue)
        {
            // Example: red 255, green 0, blue 8 gives (31 << 10) | (0 << 5) | 1 = 31745; the
            // largest possible index is 32767, just inside MapSize.
            return map[((red >> 3) << 10) | ((green >> 3) << 5) | (blue >> 3)];
        }

        public void GetColor(byte index, out byte red, out byte green, out byte blue)
        {
            red = palette[index * 3];
            green = palette[index * 3 + 1];
            blue = palette[index * 3 + 2];
        }
    }
}
