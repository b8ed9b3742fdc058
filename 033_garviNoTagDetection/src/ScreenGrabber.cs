/*
 * Captures one display into a Bitmap. GrabBitmap picks the screen by index, or the primary one for
 * a negative index. When PlatformType is Windows or Unix it uses Graphics.CopyFromScreen; on any
 * other platform it runs the macOS screencapture command and loads the resulting PNG. Static
 * properties report screens by their position in Screen.AllScreens, the same indices GrabBitmap
 * accepts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.IO;

using System.Diagnostics;


namespace garviNo.TagDetection
{
    public class ScreenGrabber
    {
        public ScreenGrabber(PlatformType platformType)
        {
            this.PlatformType = platformType;
        }

        public PlatformType PlatformType
        {
            get;
            set;
        }
        
        public static int NumberScreens
        {
            get
            {
                return Screen.AllScreens.Length;
            }
        }

        public static int[] AllScreenIndices
        {
            get
            {
                int[] toReturn = new int[Screen.AllScreens.Length];
                for (int i = 0; i < toReturn.Length; ++i)
                {
                    toReturn[i] = i;
                }

                return toReturn;
            }
        }

        /// <summary>
        /// Index of the primary display in Screen.AllScreens, or -1 if none reports itself primary.
        /// </summary>
        public static int PrimaryScreenIndex
        {
            get
            {
                for (int i = 0; i < NumberScreens; ++i)
                {
                    if (Screen.AllScreens[i].Primary)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the first non-primary display, so with three screens only the earlier secondary
        /// one is returned; -1 when there is a single screen.
        /// </summary>
        public static int SecondaryScreenIndex
        {
            get
            {
                for (int i = 0; i < NumberScreens; ++i)
                {
                    if (!Screen.AllScreens[i].Primary)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }
        public Bitmap GrabBitmap()
        {
            return GrabBitmap(-1);
        }

        /// <summary>
        /// A negative index selects the primary screen, and an index past the end of
        /// Screen.AllScreens throws from the array access. The Windows path can return null when
        /// the capture fails.
        /// </summary>
        public Bitmap GrabBitmap(int screenIndex)
        {
            Bitmap toReturn = null;
            Screen screen = null;

            if (screenIndex >= 0)
            {
                screen = Screen.AllScreens[screenIndex];
            }
            else
            {
                screen = Screen.PrimaryScreen;
            }

            if (this.PlatformType == PlatformType.Windows || this.PlatformType == PlatformType.Unix)
            {
                toReturn = GrabBitmapWindows(screen);
            }
            else
            {
                toReturn = GrabBitmapMac(screen);
            }

            return toReturn;
        }

        private Bitmap GrabBitmapWindows(Screen screen)
        {
            Bitmap toReturn = null;

            Rectangle bounds = screen.Bounds;

            PixelFormat pxFormat;

            // Maps colour depth to a bitmap format: 8 and 16 bits both become RGB 565, 24 stays
            // 24-bit, and 32 or any other depth becomes 32-bit ARGB.
            switch (screen.BitsPerPixel)
            {
                case 8:
                case 16:
                    pxFormat = PixelFormat.Format16bppRgb565;
                    break;

                case 24:
                    pxFormat = PixelFormat.Format24bppRgb;
                    break;

                case 32:
                    pxFormat = PixelFormat.Format32bppArgb;
                    break;

                default:
                    pxFormat = PixelFormat.Format32bppArgb;
                    break;
            }

            try
            {
                toReturn = new Bitmap(bounds.Width, bounds.Height, pxFormat);
                using (Graphics graphics = Graphics.FromImage(toReturn))
                {
                    // Copies the screen's area from its desktop position, which may have a
                    // negative Left or Top on secondary displays, into the bitmap's top-left
                    // corner.
                    graphics.CopyFromScreen(bounds.Left, bounds.Top, 0, 0, bounds.Size);
                }
            }
            catch (Win32Exception)
            {
                // Only Win32Exception is caught here: the partly made bitmap is disposed and null
                // is returned, while other exceptions propagate.
                if (toReturn != null)
                {
                    toReturn.Dispose();
                }
                toReturn = null;
            }

            return toReturn;
        }

        private Bitmap GrabBitmapMac(Screen screen)
        {
            //There appears to be a known bug with .Net on Macs where ONLY Primary Screen Displays
            //can be used with Graphics.CopyFromScreen.  Attempting to copy from a secondary monitor
            //will throw an exception with the Exception message being "Can't set invalid window handle".
            //We see this running on a Mac Book.
            //Solution: Shell out to the OS:
            //eg:  "screencapture -mx ~/Desktops/screenshot2.png"
            string baseTempFileName = Path.GetTempFileName();
            // GetTempFileName creates an empty file; the capture goes to a second name with ".png"
            // appended, and both files are deleted afterwards.
            string tempFileName = baseTempFileName + ".png";

            // The path is quoted so that spaces survive; WaitForExit blocks until the command
            // finishes writing the file.
            Process p = Process.Start("screencapture", "-mx \"" + tempFileName + "\"");
            p.WaitForExit();

            //then use the .net framework to read off the image file.
            Bitmap toReturn;
            try
            {
                using (Image img = Image.FromFile(tempFileName))
                {
                    // Image.FromFile keeps the file open until disposed, so copying into a new
                    // Bitmap lets the deletes below succeed.
                    toReturn = new Bitmap(img);
                }
            }
            finally
            {
                // Runs even when loading fails, so the temp files do not pile up; the exception
                // then propagates.
                File.Delete(tempFileName);
                File.Delete(baseTempFileName);
            }

            return toReturn;

        }
    }
}
