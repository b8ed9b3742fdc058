using garviNo.Cornerstone.Configuration;
using garviNo.Desktop;
using garviNo.LinuxSupport;

namespace DesktopLinux
{
    /// <summary>
    /// The Desktop program on Linux: configures the container from this assembly, starts the
    /// application on the Linux platform support, opens the main window, starts the services and
    /// runs the GTK main loop.
    /// </summary>
    internal class MainClass
    {
        public static void Main(string[] args)
        {
            Gtk.Application.Init();

            ApplicationContainer.Instance.Reconfigure(typeof(DesktopApplication).Assembly);
            Application application = (Application)ApplicationContainer.Instance.ResolveConcrete<IApplication>();
            application.PlatformSupportAssembly = typeof(LinuxFingerprint).Assembly;
            application.Start();

            // File dialogs and other windows take their parent from the platform host.
            MainWindow window = new MainWindow();
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().PlatformGUIAnchor = window;

            application.StartServices();
            // The annotation overlay, and the annotation manager's drawing thread.
            new AnnotationWindow(ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>());
            ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().Start();
            window.ShowAll();
            Gtk.Application.Run();
        }
    }
}
