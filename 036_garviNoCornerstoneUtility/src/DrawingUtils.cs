using System.Drawing;
using System.Drawing.Imaging;

namespace garviNo.Cornerstone.Utility
{
    public static class DrawingUtils
    {

        /// <summary>
        /// Given a Bitmap w/ Alpha Channels (Format32bppPArgb) swap R & B Bits
        /// </summary>
        /// <param name="bitmap"></param>
        public static 
        unsafe
        void SwapRB(Bitmap bitmap)
        {
            // Requesting Format32bppPArgb makes each pixel four bytes in B, G, R, A memory order,
            // converted on lock and written back on unlock.
            BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

            try
            {
                // Get the address of the first line.
                byte* pixel = (byte*)(void*)bitmapData.Scan0;

                // cheatingly get length of total bytes to iterate on
                int numBytes = bitmapData.Stride * bitmapData.Height;

                for (int i = 0; i < numBytes; i += 4)
                {
                    // Swaps bytes 0 and 2 of each pixel, leaving green and alpha untouched.
                    // Applying it twice restores the image.
                    byte temp = pixel[i];
                    pixel[i] = pixel[i+2]; // first to 3rd (for R -> B)
                    pixel[i+2] = temp; // 3rd to first (for B -> R)
                }
            }
            finally
            {
                // Have to unlock if it has been locked
                bitmap.UnlockBits(bitmapData);
            }
        }
    }
}
