using garviNo.Cornerstone.Configuration;
using garviNo.Desktop.Support;
using garviNo.PluginFramework;

namespace garviNo.Desktop
{
    /// <summary>
    /// The Desktop program: the classroom application on the shared Application start, with its
    /// data under ~/.Cornerstone/Desktop.
    /// </summary>
    public class DesktopApplication : Application
    {
        public override string ShortInternalName
        {
            get { return "Desktop"; }
        }

        public override string CurrentUsageContextKey
        {
            get { return "Desktop"; }
        }

        public override string CurrentUsageContextValue
        {
            get { return "TeachingSession"; }
        }

        public override int MaxStudentsInSession
        {
            get { return 1000; }
        }

        /// <summary>
        /// The local database is named before the shared start opens or creates it.
        /// </summary>
        public override void Start()
        {
            ApplicationContainer.Instance.ResolveConcrete<IDatabaseService>().DatabaseName = "DesktopDB.s3db";
            base.Start();
        }

        /// <summary>
        /// With the services, the screen tag manager starts (the session controller scans with it
        /// when a class starts), the plugins (*.InsightPlugin.dll in the program folder) are loaded and the
        /// software update check starts, and the window launchers watch for admin.ei and tag.ei.
        /// </summary>
        public override void StartServices()
        {
            base.StartServices();
            ApplicationContainer.Instance.ResolveConcrete<ISpectrumTagManager>().Start();
            ApplicationContainer.Instance.ResolveConcrete<IPluginManager>().LoadPlugins();
            ApplicationContainer.Instance.ResolveConcrete<ISoftwareUpdateManager>().Start();
            ApplicationContainer.Instance.ResolveConcrete<IWindowLauncher>().InitWindowLaunchers();
        }
    }
}
