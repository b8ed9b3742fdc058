// Stand-in for Spinnaker.Core.SpinnakerConfiguration (outside MVVM-to-HTML library): the current
// platform configuration, which makes the bridges between web views and view models, and the
// library's log and property-change hooks.
using System;
using System.ComponentModel;
using System.IO;

namespace Spinnaker.Core
{
    public abstract class SpinnakerConfiguration
    {
        /// <summary>Set by the platform's Init (e.g. LinuxSpinnakerConfiguration.Init).</summary>
        public static SpinnakerConfiguration CurrentConfig { get; protected set; }

        /// <summary>Messages below this level are not passed to the LogHandler.</summary>
        public static SpinnakerLogLevel LogLevel { get; set; } = SpinnakerLogLevel.INFORMATION;

        protected SpinnakerConfiguration()
        {
            DefaultViewsFolderName = "Views";
            PropertyChangeHandler = (target, work) => work();
        }

        /// <summary>The folder, beside the program, that holds the view files.</summary>
        public string DefaultViewsFolderName { get; set; }

        public Action<SpinnakerLogLevel, string, Exception> LogHandler { get; set; }

        /// <summary>Every read or write of a bound object's property for a view runs inside this handler.</summary>
        public Action<INotifyPropertyChanged, Action> PropertyChangeHandler { get; set; }

        public string ViewsFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultViewsFolderName); }
        }

        /// <summary>Makes the bridge for a platform web view.</summary>
        public abstract BrowserBridge CreateBrowserBridge(object host);

        internal static void Log(SpinnakerLogLevel level, string message, Exception ex = null)
        {
            SpinnakerConfiguration config = CurrentConfig;
            if (config != null && config.LogHandler != null && level >= LogLevel)
            {
                config.LogHandler(level, message, ex);
            }
        }
    }
}
