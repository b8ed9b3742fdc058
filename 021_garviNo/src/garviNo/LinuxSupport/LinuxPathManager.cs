/*
 * Supplies Linux paths for the platform path manager: a resources folder beside the running
 * assembly and a per-application data folder under the home directory. Each is computed on first
 * read and cached in its field, and the data folder is created then if absent.
 */
using System;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;

namespace garviNo.LinuxSupport
{
    public class LinuxPathManager : PlatformPathManager
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(LinuxPathManager));

        private string resourcesPath;
        private string defaultDataPath;
        
        public override string ResourcesPath
        {
            get
            {
                if (resourcesPath == null)
                {
                    // Resources sit in a "Resources" folder next to this assembly and are computed
                    // once; the path ends with a separator, as callers join names to it directly.
                    resourcesPath = Path.Combine( Path.GetDirectoryName(GetType().Assembly.Location), "Resources" ) + Path.DirectorySeparatorChar;
                }
                return resourcesPath;
            }
        }

        public override string DefaultDataPath
        {
            get
            {
                if (defaultDataPath == null)
                {
                    // A path from GetCustomDataPath wins; only a null result falls back to the
                    // home-based default, e.g. HOME=/home/user gives
                    // /home/user/.Cornerstone/<ShortInternalName>/Data.
                    defaultDataPath = GetCustomDataPath();
                    if (defaultDataPath == null)
                    {
                        // Set to "~/.Cornerstone/<ShortInternalName>/Data"
                        defaultDataPath = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".Cornerstone", 
                            ApplicationContainer.Instance.ResolveConcrete<IApplication>().ShortInternalName, "Data");
                    }

                    // Existence is checked only on the first read, as the check sits inside the
                    // null test; CreateDirectory also creates missing parents such as
                    // .Cornerstone.
                    if (!Directory.Exists(defaultDataPath))
                    {
                        log.Debug("Creating default data directory [" + defaultDataPath + "]");
                        Directory.CreateDirectory(defaultDataPath);
                    }
                }
                return defaultDataPath;
            }
        }
        
        public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<String> fileSelectedAction)
        {
            // Delegates with a null close-or-cancel callback.
            BrowseForFile(title, filterType, fileSelectedAction, null);
        }

        public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<String> fileSelectedAction, Action closeOrCancelAction)
        {
            // not implemented
        }
    }
}
