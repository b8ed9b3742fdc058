using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using DesktopLinux;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.LinuxSupport;

namespace DesktopStart
{
    /// <summary>
    /// Starts Desktop as its MainClass does (container from the DesktopApplication assembly, Linux
    /// platform support, Start, main window as PlatformGUIAnchor, StartServices) and runs the GTK
    /// loop briefly. Then each argument names a scenario, "Name" or "Name:argument": a public static
    /// method Name(string argument) of the partial class Scenarios (one file per scenario group).
    /// Everything is printed as "key=value" lines.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Gtk.Application.Init();

            ApplicationContainer.Instance.Reconfigure(typeof(DesktopApplication).Assembly);
            garviNo.Desktop.Application application = (garviNo.Desktop.Application)ApplicationContainer.Instance.ResolveConcrete<IApplication>();
            application.PlatformSupportAssembly = typeof(LinuxFingerprint).Assembly;
            application.Start();

            MainWindow window = new MainWindow();
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().PlatformGUIAnchor = window;

            application.StartServices();
            new AnnotationWindow(ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>());
            ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().Start();
            window.ShowAll();
            RunLoop(1);

            IPlatformPathManager paths = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>();
            ILicenseManager licence = ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>();
            Print("window", window.Visible + " " + window.Title);
            Print("database", File.Exists(Path.Combine(paths.DefaultDataPath, "DesktopDB.s3db")));
            Print("licensed", licence.IsLicenseValid);
            Print("trial", licence.IsTrialLicense);

            foreach (string arg in args)
            {
                string[] scenario = arg.Split(new[] { ':' }, 2);
                MethodInfo method = typeof(Scenarios).GetMethod(scenario[0], BindingFlags.Public | BindingFlags.Static);
                try
                {
                    method.Invoke(null, new object[] { scenario.Length > 1 ? scenario[1] : null });
                }
                catch (Exception ex)
                {
                    Print(scenario[0] + ".error", (ex.InnerException ?? ex).ToString().Replace('\n', ' '));
                }
                RunLoop(0.2);
            }
            Print("done", args.Length);
            Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }

        /// <summary>Runs the GTK main loop for the given seconds.</summary>
        public static void RunLoop(double seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                while (Gtk.Application.EventsPending())
                {
                    Gtk.Application.RunIteration(false);
                }
                System.Threading.Thread.Sleep(20);
            }
        }

        public static void Print(string key, object value)
        {
            Console.WriteLine(key + "=" + value);
        }
    }

    /// <summary>The scenarios, one partial class file per group (Scenarios.Name.cs).</summary>
    internal static partial class Scenarios
    {
    }
}
