/*
 * Detects the operating system once, in the static constructor, and publishes the result as public
 * static flags. It also converts between a uint and four bytes in big-endian order, whatever the
 * machine's own byte order.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace garviNo.Cornerstone.Utility
{
    public class Platform
    {
        public static bool isWindows8 = false;
        public static bool isWindows = false;
        public static bool isMac = false;
        public static bool isLinux = false;
        public static bool isWindowsXP = false;

        public Platform()
        {
        }

        static Platform()
        {
            // The directory test runs first; when it succeeds it sets isMac without consulting
            // Environment.OSVersion.
            if (Directory.Exists("/System/Library/Frameworks"))
            {
                isMac = true;
                isLinux = isWindows = false;
            }
            else
            {
                isWindows =
                    Environment.OSVersion.Platform == PlatformID.Win32NT ||
                    Environment.OSVersion.Platform == PlatformID.Win32S ||
                    Environment.OSVersion.Platform == PlatformID.Win32Windows;
                isMac = Environment.OSVersion.Platform == PlatformID.MacOSX;
                isLinux = Environment.OSVersion.Platform == PlatformID.Unix;

                if (isWindows)
                {
                    // Both flags are set only when isWindows is true, and isWindows8 needs version
                    // 6.2 exactly.
                    isWindowsXP = Environment.OSVersion.Version.Major <= 5;
                    isWindows8 = Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 2;
                }

            }
            
        }
        
        public static byte[] ConvertToCrossPlatformBytes(uint number)
        {
	        byte[] data = new byte[4];
            
            uint temp = number;
            // The most significant byte comes first: 0x01020304 gives {1, 2, 3, 4}, and 258 gives
            // {0, 0, 1, 2}.
            uint value = temp / (256 * 256 * 256);
	        temp -= value * (256 * 256 * 256);
	        data[0] = (byte)value;
	        
	        value = temp / (256 * 256);
	        temp -= value * (256 * 256);
	        data[1] = (byte)value;
	        
	        value = temp / 256;
	        temp -= value * 256;
	        data[2] = (byte)value;
	        
	        data[3] = (byte) (temp % 256);
            
        	return data;
        }
        
        public static uint ConvertToCrossPlatformUint(byte[] bytes)
        {
            // Reads bytes[0] as the most significant byte, the inverse of
            // ConvertToCrossPlatformBytes. An array shorter than four throws
            // IndexOutOfRangeException.
            return bytes[0] * (uint)(256 * 256 * 256) + bytes[1] * (uint)(256 * 256) + bytes[2] * (uint)256 + bytes[3];
        }
        
        public static uint ConvertToCrossPlatformUint(IEnumerable<byte> bytes)
        {
            byte[] realBytes = new byte[4];
            int index = 0;
            // Takes at most the first four bytes, and missing ones stay zero at the low end, so
            // {1, 2} gives 16908288.
            foreach (byte b in bytes)
            {
                realBytes[index++] = b;
                if (index == 4) break;
            }
            return ConvertToCrossPlatformUint(realBytes);
        }
    }
}
