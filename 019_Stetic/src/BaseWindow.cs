/*
 * Base for the app's borderless top-level windows, each hosting one WebView whose page a browser
 * bridge loads. A subclass sets View and ViewModel and adds the WebView, then calls InitWindow,
 * which applies WebKit settings once and shows the view. With no title bar, presses inside the
 * WebView are checked by position to move, maximize or resize the window. InvokeOnUISafeThread
 * lets background callers run work on the GTK main loop.
 */
using System;
using System.Threading;
using Gtk;
using WebKit;
using Spinnaker.Core;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.TestBuilder.ViewModels;

public abstract class BaseWindow : Window
{
    /// <summary>
    /// Flipped on each double-click in the drag strip, so it tracks only toggles made there, not
    /// maximizing done by other code.
    /// </summary>
    private bool _maximized;
    private int _windowHeight;
    private int _windowWidth;

    public WebView WebView;
    public string View;
    public BrowserBridge Bridge;
    public object ViewModel;

    private readonly Fixed _fixedLayout = new Fixed();
    private readonly EventBox _dragBox = new EventBox();
    private readonly EventBox _resizeBox = new EventBox();
    private IMessageRouter messageRouter;

    private bool _initialized;

    public abstract void ShowWindow(IMessage msg);

    #region Constructor

    /// <summary>
    /// Base Windows Constructor
    /// </summary>
    public BaseWindow() : base(WindowType.Toplevel)
    {
        WebView = new WebView();

        WebView.ButtonPressEvent += Widget_ButtonPressEvent;

        // With the system title bar and borders gone, moving and resizing are driven from WebView
        // presses.
        Decorated = false;
    }

    /// <summary>
    /// Handles Button press events from WebKit on desired control boxes.
    /// </summary>
    /// <param name="o"></param>
    /// <param name="args"></param>
    [GLib.ConnectBefore]
    private void Widget_ButtonPressEvent(object o, ButtonPressEventArgs args)
    {
        // Size is read on every press so the corner test uses the current size; for 800x600 the
        // resize zone is X > 780 and Y > 580.
        GetSize(out _windowWidth, out _windowHeight);

        // Single and double presses pass here, so the TwoButtonPress branch in the drag handler is
        // reached from this path.
        if (args.Event.Type == Gdk.EventType.ButtonPress || args.Event.Type == Gdk.EventType.TwoButtonPress)
        {
            // Drag strip: the top 40 pixels, leaving out the leftmost 80 pixels.
            if (args.Event.Y < 40 && args.Event.X > 80)
            {
                OnButtonPressDragEvent(this, args);
            }
            if (args.Event.Y > _windowHeight - 20 && args.Event.X > _windowWidth - 20)
            {
                OnButtonPressResizeEvent(this, args);
            }
        }
    }
    #endregion

    #region Web Communication

    public void InitWindow()
    {
        // Guard so repeated ShowWindow calls reuse the existing bridge instead of creating
        // another.
        if (!_initialized)
        {
            ExposedWebSettings settings = new ExposedWebSettings();

            settings.g_object_set("enable_default_context_menu", new GLib.Value(false));
            settings.g_object_set("enable_xss_auditor", new GLib.Value(false));
            settings.g_object_set("enable_accelerated_compositing", new GLib.Value(false));
            // Settings are assigned before LoadViewModel, so the view is shown with them in place.
            WebView.Settings = settings;
            LoadViewModel();

            _initialized = true;
        }
    }

    public void LoadViewModel()
    {
        Bridge = SpinnakerConfiguration.CurrentConfig.CreateBrowserBridge(WebView);
        // View and ViewModel must be set first; an object that isn't a ViewModel throws
        // InvalidCastException here.
        Bridge.ShowView(View, (ViewModel)ViewModel);
    }

    protected void InvokeOnUISafeThread(System.Action a)
    {
        // Background threads queue the action on the GTK main loop, where it runs later; any other
        // thread runs it at once.
        if (Thread.CurrentThread.IsBackground)
        {
            Application.Invoke((o, eventArgs) => a.Invoke());
        }
        else
        {
            a.Invoke();
        }
    }

    #endregion

    /// <summary>
    /// Evnet trigger
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnButtonPressDragEvent(object sender, ButtonPressEventArgs e)
    {
        if (e.Event.Button == 1)
        {
            if (e.Event.Type == Gdk.EventType.TwoButtonPress)
            {
                if (_maximized)
                    Unmaximize();
                else Maximize();
                _maximized = !_maximized;
            }
            // Runs after the toggle as well, so a double-click both changes the maximized state
            // and starts a move drag.
            BeginMoveDrag((int)e.Event.Button, (int)e.Event.XRoot, (int)e.Event.YRoot, e.Event.Time);
        }
    }

    /// <summary>
    /// Event trigger
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnButtonPressResizeEvent(object sender, ButtonPressEventArgs e)
    {
        if (e.Event.Button == 1)
            BeginResizeDrag(Gdk.WindowEdge.SouthEast, (int)e.Event.Button, (int)e.Event.XRoot, (int)e.Event.YRoot, e.Event.Time);
    }

    public void SetModal(BaseWindow parent)
    {
        TransientFor = parent;
        Modal = true;
    }

    protected virtual void Build()
    {
        Stetic.Gui.Initialize(this);
        Name = "BaseWindow";
        Title = Mono.Unix.Catalog.GetString("BaseWindow");
        WindowPosition = WindowPosition.CenterOnParent;
        if (Child != null)
        {
            Child.ShowAll();
        }
        DefaultWidth = 400;
        DefaultHeight = 300;
        Show();
    }

    public class ExposedWebSettings : WebSettings
    {
        public void g_object_set(string name, GLib.Value value)
        {
            // SetProperty is protected, so this wrapper lets InitWindow set WebKit settings by
            // property name.
            SetProperty(name, value);
        }
    }

}
