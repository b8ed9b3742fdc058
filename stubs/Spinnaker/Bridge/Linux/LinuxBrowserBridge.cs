// Stand-in for the Linux bridge of Spinnaker (outside MVVM-to-HTML library, Spinnaker.Bridge.Linux):
// joins a BrowserBridge to a WebKit web view. Pages are opened and scripts sent on the GTK thread;
// the page's messages arrive through the web view's TitleChanged event, the end of a load through
// LoadFinished.
using System;
using System.Threading;
using Spinnaker.Core;
using WebKit;

namespace Spinnaker.Bridge.Linux
{
    public class LinuxBrowserBridge : BrowserBridge
    {
        private readonly WebView _webView;
        private readonly Thread _uiThread;

        public LinuxBrowserBridge(WebView webView)
        {
            _webView = webView;
            _uiThread = Thread.CurrentThread;
            _webView.LoadFinished += (o, args) =>
            {
                if (args.Frame == _webView.MainFrame && args.Frame.Uri == PageUri)
                {
                    OnPageLoaded();
                }
            };
            _webView.TitleChanged += (o, args) => OnPageMessage(args.Title);
        }

        public WebView WebView
        {
            get { return _webView; }
        }

        protected override void OpenPage(string uri)
        {
            OnUiThread(() => _webView.Open(uri));
        }

        protected override void SendScript(string script)
        {
            OnUiThread(() => _webView.ExecuteScript(script));
        }

        private void OnUiThread(Action action)
        {
            if (Thread.CurrentThread == _uiThread)
            {
                action();
            }
            else
            {
                Gtk.Application.Invoke((sender, args) => action());
            }
        }
    }
}
