/*
 * Main application window: its constructor starts the application through the container, registers
 * Linux utility implementations, and wires window-event messages to handlers that show, hide,
 * maximize or iconify this window and its two modal child windows. Each handler runs its switch
 * through InvokeOnUISafeThread so GTK is touched from the main loop. The window also serves as the
 * print utility, printing files through a hidden web view that prints whenever a page finishes
 * loading.
 */
using System;
using Gtk;
using WebKit;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.LinuxSupport;
using garviNo.TestBuilder;
using garviNo.TestBuilder.ViewModels;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using Spinnaker.Core;

public class MainWindow : BaseWindow, IPrintUtils
{
    private ImportWindow _importWindow;
    private ContentEditorWindow _contentEditorWindow;
    WebView _printWebView;
    private static ILog log;

    private static IMessageRouter messageRouter;

    #region Constructor

    public MainWindow()
    {
        Title = "TestBuilder";
        WebView.SetSizeRequest(800, 600);
        Add(WebView);

        // The container is reconfigured from the TestBuilder assembly before anything is resolved,
        // and the Linux support assembly is set before Start.
        ApplicationContainer.Instance.Reconfigure(System.Reflection.Assembly.GetAssembly(typeof(TBApplication)));
        ApplicationContainer.Instance.ResolveConcrete<IApplication>().PlatformSupportAssembly = typeof(LinuxFingerprint).Assembly;

        ApplicationContainer.Instance.ResolveConcrete<IApplication>().Start();
        // File dialogs take their parent window from the platform host.
        ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().PlatformGUIAnchor = this;

        messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        // One handler per window-event message type; each routes its work through
        // InvokeOnUISafeThread in case the router calls from a background thread.
        messageRouter.AddHandler<EventWindowsContentEditorMessage>(HandleEventWindowsContentEditorMessage);
        messageRouter.AddHandler<EventWindowsMainWindowMessage>(HandleEventWindowsMainWindowMessage);
        messageRouter.AddHandler<EventWindowsImportMessage>(HandleEventWindowsImportMessage);

        // The Linux implementations and this window as IPrintUtils are registered before
        // ConfigureOSUtilsMessage is sent.
        ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IFileUtils), typeof(LinuxFileUtils));
        ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IImportPPTUtils), typeof(LinuxImportPPTUtils));
        ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IOfficeUtils), typeof(LinuxOfficeUtils));
        ApplicationContainer.Instance.RegisterInstanceAsSingleton<IPrintUtils>(this);

        messageRouter.HandleMessage(new ConfigureOSUtilsMessage());

        // Child windows are created once and made modal and transient for this window; Close hides
        // them, so each Open reuses the same instance.
        _contentEditorWindow = new ContentEditorWindow();
        _contentEditorWindow.SetModal(this);
        _importWindow = new ImportWindow();
        _importWindow.SetModal(this);

        // Set just before InitWindow, which needs both.
        View = "TBMainView.html";
        ViewModel = new TBMainViewModel();

        InitWindow();

        _printWebView = new WebView();
        // Any finished load prints the main frame, which is how PrintFile starts a print job.
        _printWebView.LoadFinished += (o, args) => _printWebView.MainFrame.Print();

        log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(MainWindow));

        ApplicationContainer.Instance.ResolveConcrete<MainController>().LoadInitTest();

        // When a file is being loaded, the loading-mask handlers are added before the window is
        // shown.
        if (TBGlobalConfig.IsLoadingFile)
        {
            ((TBMainViewModel)ViewModel).AddLoadingMaskHandlers();
        }

        ShowAll();
    }
    
    #endregion

    #region Print Utility

    public System.Collections.Generic.List<FlowCapabilities> GetPrintCapabilities()
    {
        // Reports Print as the only supported capability.
        return new System.Collections.Generic.List<FlowCapabilities>() { FlowCapabilities.Print };
    }

    /// <summary>
    /// Opens the file in the hidden print web view on the GTK thread; printing starts when the load finishes.
    /// </summary>
    public void PrintFile(string filePath)
    {
        InvokeOnUISafeThread(() =>
        {
            _printWebView.Open($"file://{filePath}");
        });
    }

    public void PreviewFile(string filePath)
    {
    }

    #endregion

    public override void ShowWindow(IMessage msg)
    {
    }

    protected void OnDeleteEvent(object sender, DeleteEventArgs a)
    {
        Application.Quit();
        // Setting RetVal to true stops GTK's default handling, so the window isn't destroyed while
        // the main loop quits.
        a.RetVal = true;
    }

    #region Window event messages

    private void HandleEventWindowsImportMessage(EventWindowsImportMessage msg)
    {
        InvokeOnUISafeThread(() =>
        {
            // Open shows the import window with the message's data; Minimice, Move and Redimension
            // do nothing here.
            switch (msg.EventW)
            {
                case EventWindows.Open:
                    _importWindow.ShowWindow(msg);
                    break;
                case EventWindows.Minimice:
                    break;
                case EventWindows.Move:
                    break;
                case EventWindows.Maximice:
                    // Unmaximizes only when the state equals Maximized alone; any other state,
                    // including Maximized combined with other flags, leads to Maximize.
                    if (_importWindow.GdkWindow.State == Gdk.WindowState.Maximized)
                    {
                        _importWindow.Unmaximize();
                    }
                    else
                    {
                        _importWindow.Maximize();
                    }
                    break;
                case EventWindows.Redimension:
                    break;
                case EventWindows.Close:
                    _importWindow.Hide();
                    break;
                default:
                    // Unlisted values throw; when the action was queued, the throw happens on the
                    // GTK main loop.
                    throw new ArgumentOutOfRangeException();
            }
        });
    }

    private void HandleEventWindowsContentEditorMessage(EventWindowsContentEditorMessage msg)
    {
        InvokeOnUISafeThread(() =>
        {
            // Same routing as the import handler, applied to the content editor window.
            switch (msg.EventW)
            {
                case EventWindows.Open:
                    _contentEditorWindow.ShowWindow(msg);
                    break;
                case EventWindows.Minimice:
                    break;
                case EventWindows.Move:
                    break;
                case EventWindows.Maximice:
                    if (_contentEditorWindow.GdkWindow.State == Gdk.WindowState.Maximized)
                    {
                        _contentEditorWindow.Unmaximize();
                    }
                    else
                    {
                        _contentEditorWindow.Maximize();
                    }
                    break;
                case EventWindows.Redimension:
                    break;
                case EventWindows.Close:
                    _contentEditorWindow.Hide();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        });
    }

    private void HandleEventWindowsMainWindowMessage(EventWindowsMainWindowMessage msg)
    {
        InvokeOnUISafeThread(() =>
        {
            // For the main window, Open does nothing and Minimice iconifies it.
            switch (msg.EventW)
            {
                case EventWindows.Open:
                    break;
                case EventWindows.Minimice:
                    Iconify();
                    break;
                case EventWindows.Move:
                    break;
                case EventWindows.Maximice:
                    if (GdkWindow.State == Gdk.WindowState.Maximized)
                    {
                        Unmaximize();
                    }
                    else
                    {
                        Maximize();
                    }
                    break;
                case EventWindows.Redimension:
                    break;
                case EventWindows.Close:
                    // Ends the GTK main loop, so Application.Run returns in Main.
                    Application.Quit();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        });
    }

    #endregion

    protected virtual void Build()
    {
        Stetic.Gui.Initialize(this);
        Name = "MainWindow";
        Title = Mono.Unix.Catalog.GetString("MainWindow");
        WindowPosition = WindowPosition.CenterOnParent;
        if (Child != null)
        {
            Child.ShowAll();
        }
        DefaultWidth = 400;
        DefaultHeight = 300;
        Show();
    }
}
