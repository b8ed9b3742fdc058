using System.Threading;
using Gtk;
using WebKit;
using Spinnaker.Core;
using garviNo.FlowUtils;

namespace FlowLinux
{
    /// <summary>
    /// Top-level window showing one view model in its HTML view through a web view. The view is
    /// loaded on the first show; later shows only bring the window back.
    /// </summary>
    public class FlowWindow : Window
    {
        /// <summary>The GTK thread: the first window is built on it.</summary>
        private static readonly Thread UiThread = Thread.CurrentThread;

        public readonly WebView WebView = new WebView();
        public readonly string View;
        public ViewModel ViewModel;
        public BrowserBridge Bridge;

        public FlowWindow(string title, string view, ViewModel viewModel) : base(WindowType.Toplevel)
        {
            Title = title;
            View = view;
            ViewModel = viewModel;
            WebView.SetSizeRequest(800, 600);
            Add(WebView);
            // Closing a child window only hides it, so it can be opened again.
            DeleteEvent += (o, args) =>
            {
                Hide();
                args.RetVal = true;
            };
        }

        public void InitWindow()
        {
            if (Bridge == null)
            {
                Bridge = SpinnakerConfiguration.CurrentConfig.CreateBrowserBridge(WebView);
                Bridge.ShowView(View, ViewModel);
            }
        }

        public void ShowWindow()
        {
            InitWindow();
            ShowAll();
            Present();
        }

        /// <summary>
        /// Applies a window event sent by a view model; events that are not about the window itself
        /// are left to the view models.
        /// </summary>
        public void HandleEvent(EventWindows windowEvent)
        {
            InvokeOnUISafeThread(() =>
            {
                switch (windowEvent)
                {
                    case EventWindows.Open:
                    case EventWindows.Restore:
                        ShowWindow();
                        break;
                    case EventWindows.Close:
                    case EventWindows.Hide:
                        Hide();
                        break;
                    case EventWindows.Minimice:
                        Iconify();
                        break;
                    case EventWindows.Maximice:
                        if (GdkWindow != null && (GdkWindow.State & Gdk.WindowState.Maximized) != 0)
                        {
                            Unmaximize();
                        }
                        else
                        {
                            Maximize();
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Work from any thread but the GTK thread is sent to the GTK main loop.
        /// </summary>
        public static void InvokeOnUISafeThread(System.Action a)
        {
            if (Thread.CurrentThread == UiThread)
            {
                a.Invoke();
            }
            else
            {
                Application.Invoke((o, eventArgs) => a.Invoke());
            }
        }
    }
}
