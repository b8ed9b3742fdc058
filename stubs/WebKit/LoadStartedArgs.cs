// Stand-in for webkit-sharp's WebKit.LoadStartedArgs and its handler delegate (a WebKitGTK 1.x web view signal).
namespace WebKit
{
    public delegate void LoadStartedHandler(object o, LoadStartedArgs args);

    public class LoadStartedArgs : GLib.SignalArgs
    {
        public LoadStartedArgs(WebFrame frame)
        {
            Args = new object[] { frame };
        }

        public WebFrame Frame { get { return (WebFrame)Args[0]; } }
    }
}
