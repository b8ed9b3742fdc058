namespace garviNo.TagDetection
{
    public partial class CueTagProcessor
    {
        /// <summary>
        /// Reads one byte written by EncodeByte: four cells, two bits each, the low bit in red and
        /// the high bit in green (a blue cell means both bits are 0). Each cell is the next pixel to
        /// the right that is not white; the pointer is left on the last cell, as EncodeByte returns
        /// the x of its last cell.
        /// </summary>
        private unsafe byte DecodeByte(ref byte* pPixel)
        {
            int val = 0;
            for (int shift = 0; shift < 8; shift += 2)
            {
                pPixel = FindNextCell(pPixel);

                byte r = *(pPixel + 2);
                byte g = *(pPixel + 1);
                if (r > thresholdHigh)
                {
                    val |= 1 << shift;
                }

                if (g > thresholdHigh)
                {
                    val |= 2 << shift;
                }
            }

            return (byte)val;
        }

        /// <summary>
        /// Steps off the current cell (or the rest of a 3-pixel sentinel), then walks right over the
        /// white gap, at most 16 pixels, to the first pixel with a channel below thresholdLow.
        /// </summary>
        private unsafe byte* FindNextCell(byte* pPixel)
        {
            byte* pixel = pPixel + 3;
            byte* end = pPixel + 16 * 3;
            while (pixel < end && IsCell(pixel))
            {
                pixel += 3;
            }

            while (pixel < end)
            {
                if (IsCell(pixel))
                {
                    return pixel;
                }

                pixel += 3;
            }

            throw new System.FormatException("No tag cell found");
        }

        private unsafe bool IsCell(byte* pPixel)
        {
            return *(pPixel + 2) < thresholdLow || *(pPixel + 1) < thresholdLow || *pPixel < thresholdLow;
        }
    }
}
