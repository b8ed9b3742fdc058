// Stand-in for webkit-sharp's WebKit.TitleChangedArgs and its handler delegate (a WebKitGTK 1.x web view signal).
namespace WebKit
{
    public delegate void TitleChangedHandler(object o, TitleChangedArgs args);

    public class TitleChangedArgs : GLib.SignalArgs
    {
        public TitleChangedArgs(WebFrame frame, string title)
        {
            Args = new object[] { frame, title };
        }

        public WebFrame Frame { get { return (WebFrame)Args[0]; } }

        public string Title { get { return (string)Args[1]; } }
    }
}
