// Stand-in for the X11 wrapper library that SteamPunk.HostSystemUtility uses: the default screen
// of a display.
namespace XLib
{
    public class XScreen
    {
        public XScreen(XDisplay display)
        {
            Number = NativeMethods.XDefaultScreen(display.Handle);
            Width = NativeMethods.XDisplayWidth(display.Handle, Number);
            Height = NativeMethods.XDisplayHeight(display.Handle, Number);
        }

        public int Number { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}
