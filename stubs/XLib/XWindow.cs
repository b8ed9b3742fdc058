// Stand-in for the X11 wrapper library that SteamPunk.HostSystemUtility uses: one window of a
// display.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace XLib
{
    public class XWindow : IDisposable
    {
        private readonly XDisplay display;

        /// <summary>
        /// The root window of the display's default screen.
        /// </summary>
        public XWindow(XDisplay display)
            : this(display, NativeMethods.XDefaultRootWindow(display.Handle))
        {
        }

        public XWindow(XDisplay display, IntPtr handle)
        {
            this.display = display;
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        /// <summary>
        /// The window title (WM_NAME), or null when it has none.
        /// </summary>
        public string Name
        {
            get
            {
                IntPtr name;
                if (NativeMethods.XFetchName(display.Handle, Handle, out name) == 0)
                {
                    return null;
                }

                return NativeMethods.TakeString(name);
            }
        }

        /// <summary>
        /// The direct children of this window, bottom-most first.
        /// </summary>
        public List<XWindow> QueryTree()
        {
            List<XWindow> result = new List<XWindow>();
            IntPtr root, parent, children;
            uint count;
            if (NativeMethods.XQueryTree(display.Handle, Handle, out root, out parent, out children, out count) != 0 && children != IntPtr.Zero)
            {
                for (int i = 0; i < count; i++)
                {
                    result.Add(new XWindow(display, Marshal.ReadIntPtr(children, i * IntPtr.Size)));
                }

                NativeMethods.XFree(children);
            }

            return result;
        }

        /// <summary>
        /// Reads WM_CLASS; false when the window has none.
        /// </summary>
        public bool ClassHint(out XClassHint classHint)
        {
            NativeMethods.XClassHintNative hint;
            classHint = new XClassHint();
            if (NativeMethods.XGetClassHint(display.Handle, Handle, out hint) == 0)
            {
                return false;
            }

            classHint.res_name = NativeMethods.TakeString(hint.res_name);
            classHint.res_class = NativeMethods.TakeString(hint.res_class);
            return true;
        }

        public XWindowAttributes GetAttributes()
        {
            XWindowAttributes attributes;
            if (NativeMethods.XGetWindowAttributes(display.Handle, Handle, out attributes) == 0)
            {
                throw new InvalidOperationException("Cannot read the attributes of window " + Handle);
            }

            return attributes;
        }

        /// <summary>
        /// Windows belong to the X server; nothing is released here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
