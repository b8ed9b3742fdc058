// Stand-in for webkit-sharp's WebKit.LoadFinishedArgs and its handler delegate (a WebKitGTK 1.x web view signal).
namespace WebKit
{
    public delegate void LoadFinishedHandler(object o, LoadFinishedArgs args);

    public class LoadFinishedArgs : GLib.SignalArgs
    {
        public LoadFinishedArgs(WebFrame frame)
        {
            Args = new object[] { frame };
        }

        public WebFrame Frame { get { return (WebFrame)Args[0]; } }
    }
}
