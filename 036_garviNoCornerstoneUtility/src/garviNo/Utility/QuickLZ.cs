using System.Runtime.InteropServices;
using garviNo.Cornerstone.Utility;

namespace garviNo.Utility
{
	/// <summary>
    /// C# wrapper for QuickLZ methods exposed by 'QuickLZWindows.dll' on Windows
    /// and by the statically linked library on Mac.
	/// </summary>
	public static class QuickLZ
	{
        [DllImport("QuickLZWindows.dll", EntryPoint = "Compress", CallingConvention = CallingConvention.Cdecl)]
        static extern int CompressWindows(byte[] pData, byte[] pDestination, int length);
        [DllImport("__Internal", EntryPoint = "QuickLZCompress")]
        static extern int CompressMac(byte[] pData, byte[] pDestination, int length);

        /// <summary>
        /// Asymmetric call to compress whatever is in the data buffer (excepting length bytes at the tail).
        /// Writes compressed result into destination buffer.
        /// </summary>
        /// <param name="pData">A pointer to the buffer that holds the data to compress</param>
        /// <param name="pDestination">A pointer to the target buffer that receives compressed data</param>
        /// <param name="length">Length of the source in bytes</param>
        /// <returns>The final length of the output</returns>
        public static int Compress(byte[] pData, byte[] pDestination, int length)
        {
            // Every non-Windows platform, Linux included, takes the "__Internal" entry, which
            // resolves only against code linked into the executable.
            if (Platform.isWindows)
            {
                // The native code writes into pDestination with no length passed for it, so the
                // caller must size it for the compressed output.
                return CompressWindows(pData, pDestination, length);
            }
            else
            {
                return CompressMac(pData, pDestination, length);
            }
 		}
	}
}
