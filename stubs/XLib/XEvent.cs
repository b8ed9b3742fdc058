// Stand-in for the X11 wrapper library that SteamPunk.HostSystemUtility uses: error handling for
// calls on windows that may vanish while they are being read.
using System;

namespace XLib
{
    public class XEvent : IDisposable
    {
        private readonly XDisplay display;
        private NativeMethods.ErrorHandler handler;
        private IntPtr previousHandler = IntPtr.Zero;
        private bool isHandlerSet;

        public XEvent(XDisplay display)
        {
            this.display = display;
        }

        /// <summary>
        /// The number of X errors seen since SetErrorHandler.
        /// </summary>
        public int ErrorCount { get; private set; }

        /// <summary>
        /// Counts X errors instead of letting Xlib's default handler end the process.
        /// </summary>
        public void SetErrorHandler()
        {
            handler = (dpy, errorEvent) =>
            {
                ErrorCount++;
                return 0;
            };
            previousHandler = NativeMethods.XSetErrorHandler(handler);
            isHandlerSet = true;
        }

        public void Dispose()
        {
            if (isHandlerSet)
            {
                NativeMethods.XSetErrorHandler(null);
                isHandlerSet = false;
            }
        }
    }
}
