// Stand-in for the X11 wrapper library that SteamPunk.HostSystemUtility uses: a connection to an
// X server.
using System;

namespace XLib
{
    public class XDisplay : IDisposable
    {
        /// <summary>
        /// Opens the named display; null opens the one in DISPLAY.
        /// </summary>
        public XDisplay(string name)
        {
            Handle = NativeMethods.XOpenDisplay(name);
            if (Handle == IntPtr.Zero)
            {
                throw new InvalidOperationException("Cannot open X display " + (name ?? Environment.GetEnvironmentVariable("DISPLAY")));
            }
        }

        public IntPtr Handle { get; private set; }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
            {
                NativeMethods.XCloseDisplay(Handle);
                Handle = IntPtr.Zero;
            }
        }
    }
}
