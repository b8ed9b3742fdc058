// Stand-in for the X11 wrapper library that SteamPunk.HostSystemUtility uses: the libX11 calls
// behind the wrapper classes.
using System;
using System.Runtime.InteropServices;

namespace XLib
{
    internal static class NativeMethods
    {
        private const string Library = "libX11.so.6";

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int ErrorHandler(IntPtr display, IntPtr errorEvent);

        [DllImport(Library)]
        internal static extern IntPtr XOpenDisplay(string name);

        [DllImport(Library)]
        internal static extern int XCloseDisplay(IntPtr display);

        [DllImport(Library)]
        internal static extern int XDefaultScreen(IntPtr display);

        [DllImport(Library)]
        internal static extern int XDisplayWidth(IntPtr display, int screen);

        [DllImport(Library)]
        internal static extern int XDisplayHeight(IntPtr display, int screen);

        [DllImport(Library)]
        internal static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport(Library)]
        internal static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);

        [DllImport(Library)]
        internal static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);

        [DllImport(Library)]
        internal static extern int XGetClassHint(IntPtr display, IntPtr window, out XClassHintNative hint);

        [DllImport(Library)]
        internal static extern int XGetWindowAttributes(IntPtr display, IntPtr window, out XWindowAttributes attributes);

        [DllImport(Library)]
        internal static extern IntPtr XSetErrorHandler(ErrorHandler handler);

        [DllImport(Library)]
        internal static extern int XFree(IntPtr data);

        [StructLayout(LayoutKind.Sequential)]
        internal struct XClassHintNative
        {
            public IntPtr res_name;
            public IntPtr res_class;
        }

        /// <summary>
        /// Takes a string Xlib allocated and frees it.
        /// </summary>
        internal static string TakeString(IntPtr text)
        {
            if (text == IntPtr.Zero)
            {
                return null;
            }

            string value = Marshal.PtrToStringAnsi(text);
            XFree(text);
            return value;
        }
    }
}
