// Stand-in for webkit-sharp's WebKit.WebFrame (a frame of a WebKitGTK 1.x web view).
// Loading only records the address and ends on the next main-loop turn; Print records the request,
// as there is no rendered document to send to a printer.
using System;

namespace WebKit
{
    public class WebFrame
    {
        private readonly WebView _view;

        internal WebFrame(WebView view)
        {
            _view = view;
        }

        public string Uri { get; private set; }

        public string Title { get; private set; }

        public string Name { get { return string.Empty; } }

        public WebView WebView { get { return _view; } }

        /// <summary>The addresses Print was asked for, the last one last.</summary>
        public string LastPrintedUri { get; private set; }

        public int PrintCount { get; private set; }

        public void LoadUri(string uri)
        {
            Uri = uri;
            Title = null;
            _view.OnLoadStarted(this);
            GLib.Idle.Add(() =>
            {
                // A newer load replaces this one before it ends.
                if (Uri == uri)
                {
                    _view.OnLoadFinished(this);
                }
                return false;
            });
        }

        public void Print()
        {
            LastPrintedUri = Uri;
            PrintCount++;
        }

        internal void SetTitle(string title)
        {
            Title = title;
            _view.OnTitleChanged(this, title);
        }
    }
}
