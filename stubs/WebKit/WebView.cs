// Stand-in for webkit-sharp's WebKit.WebView (the WebKitGTK 1.x web view widget).
// A plain GTK widget: it keeps the address it was told to open and shows that address as a label,
// but renders nothing and runs no script. Scripts the program sends the page (ExecuteScript) are
// kept in ExecutedScripts. What a page script would send to the program by setting document.title
// enters through RaisePageTitle, which raises TitleChanged as a real page's title change does.
using System;
using System.Collections.Generic;
using Gtk;

namespace WebKit
{

    public class WebView : EventBox
    {
        /// <summary>How many of the last scripts are kept.</summary>
        private const int KeptScripts = 1000;

        private readonly Label _addressLabel = new Label();
        private readonly List<string> _executedScripts = new List<string>();

        public event TitleChangedHandler TitleChanged;
        public event LoadFinishedHandler LoadFinished;
        public event LoadStartedHandler LoadStarted;

        public WebView()
        {
            MainFrame = new WebFrame(this);
            Settings = new WebSettings();
            Add(_addressLabel);
        }

        public WebFrame MainFrame { get; private set; }

        public WebSettings Settings { get; set; }

        public string Title { get { return MainFrame.Title; } }

        public string Uri { get { return MainFrame.Uri; } }

        /// <summary>The scripts sent to the page since the last load, oldest first.</summary>
        public IList<string> ExecutedScripts
        {
            get { lock (_executedScripts) { return _executedScripts.ToArray(); } }
        }

        /// <summary>
        /// Starts loading the address. As in WebKit, the load ends later on the GTK main loop, where
        /// LoadFinished is raised.
        /// </summary>
        public void Open(string uri)
        {
            MainFrame.LoadUri(uri);
        }

        public void LoadHtmlString(string content, string baseUri)
        {
            MainFrame.LoadUri(baseUri);
        }

        public void Reload()
        {
            MainFrame.LoadUri(MainFrame.Uri);
        }

        /// <summary>Hands a script to the page. There is no script engine: the script is only kept.</summary>
        public void ExecuteScript(string script)
        {
            lock (_executedScripts)
            {
                _executedScripts.Add(script);
                if (_executedScripts.Count > KeptScripts)
                {
                    _executedScripts.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// The page's side: a page script setting document.title. Raises TitleChanged on the main
        /// frame, as WebKit does.
        /// </summary>
        public void RaisePageTitle(string title)
        {
            MainFrame.SetTitle(title);
        }

        internal void OnLoadStarted(WebFrame frame)
        {
            lock (_executedScripts)
            {
                _executedScripts.Clear();
            }
            _addressLabel.Text = frame.Uri ?? string.Empty;
            LoadStarted?.Invoke(this, new LoadStartedArgs(frame));
        }

        internal void OnLoadFinished(WebFrame frame)
        {
            LoadFinished?.Invoke(this, new LoadFinishedArgs(frame));
        }

        internal void OnTitleChanged(WebFrame frame, string title)
        {
            TitleChanged?.Invoke(this, new TitleChangedArgs(frame, title));
        }
    }
}
