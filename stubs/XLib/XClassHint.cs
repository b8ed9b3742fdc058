// Stand-in for the X11 wrapper library that SteamPunk.HostSystemUtility uses: a window's
// WM_CLASS, instance and class name.
namespace XLib
{
    public struct XClassHint
    {
        public string res_name;
        public string res_class;
    }
}
