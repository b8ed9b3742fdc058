/*
 * Starts the test builder application. It registers itself and its controllers in the container,
 * creates a fresh staging folder, restores and applies the saved locale, computes a host id and
 * reports usage stats on a background thread. Print, preview and PowerPoint-import capabilities
 * are read into TBGlobalConfig when a ConfigureOSUtilsMessage arrives or when ConfigureOSUtils is
 * called. RetrieveCommandLineArgs records a file to open when the program is started with /open.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Messaging;
using garviNo.TestBuilder.Services;
using AlraNia;
using System;
using System.Reflection;
using Spinnaker.Core;
using garviNo.TestBuilder.Messages;
using garviNo.Cornerstone.Utility;
using System.Resources;
using System.Threading;
using System.Globalization;
using System.Collections.Generic;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using System.IO;
using garviNo.FlowUtils;

namespace garviNo.TestBuilder
{
    public class TBApplication : FlowBaseApplication
    {
        /// <summary>
        /// Resolved when the type is first used, so a log manager must be registered before then.
        /// </summary>
        static garviNo.Cornerstone.Utility.ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(TBApplication));

        private IMessageRouter messageRouter;
        MainController _mainController;
        ImportController _importController;
        PrintController _printController;
        /// <summary>
        /// The same resource set PrintController uses; Start registers it in the container as the
        /// shared ResourceManager.
        /// </summary>
        readonly ResourceManager rm = new ResourceManager("garviNo.TestBuilder.Locale.lstrings", System.Reflection.Assembly.Load("TestBuilderBase"));

        static string PROCESS_NAME = "LessonBuilder";
        public override string ShortInternalName
        {
            get { return "TestBuilder 2"; }
        }
        public override string CurrentUsageContextKey
        {
            get { return "TestBuilder"; }
        }
        public override string CurrentUsageContextValue
        {
            get { return "TestDefinition"; }
        }
        public override int MaxStudentsInSession
        {
            get { return 1000; }
        }


        /// <summary>
        /// Order matters. The stage folder is created before BrowserBridge and the OS utilities
        /// read temp_folder. The message router is resolved before PrintController is constructed,
        /// and that class's static fields resolve the router as well. The saved locale is restored
        /// silently, so it is not written back, and ConfigureLocale then applies it to the thread.
        /// </summary>
        public override void Start()
        {
            log.Debug("TestBuilder app starting...");

            ApplicationContainer.Instance.RegisterInstanceAsSingleton<TBApplication>(this);
            base.Start();
            string appLogicalName = rm.GetString("lesson_builder_app_name");
            _configureTempPath();
            BrowserBridge.defaultRenderPath = TBGlobalConfig.temp_folder;
            SpinnakerConfiguration.CurrentConfig.DefaultViewsFolderName = "TBViews";
            messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.AddHandler<ConfigureOSUtilsMessage>(ConfigureOSUtilsHandler);
            _importController = new ImportController();
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<ImportController>(_importController);
            _printController = new PrintController();
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<PrintController>(_printController);
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<ResourceManager>(rm);
            TBGlobalConfig.setLocale(Properties.Settings.Default.lenguage,true);
            _mainController = new MainController();
            ConfigureLocale();
            // UTC time serves as the host id when the fingerprint service cannot be resolved or
            // throws; the empty catch lets startup continue.
            TBGlobalConfig.HostId = DateTime.UtcNow.ToString();
            try
            {
                TBGlobalConfig.HostId = ApplicationContainer.Instance.ResolveConcrete<IFingerprint>().FingerprintValue;
            }
            catch (System.Exception )
            {
            }
            // Only the host id's hash code, as text, is passed to the stats manager; stats are
            // then sent from a new thread that carries this thread's culture.
            StatsManager.initialize((TBGlobalConfig.HostId.GetHashCode()).ToString(), "-");
            (new System.Threading.Thread(doregisterStats) { CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentCulture }).Start();
        }

        /// <summary>
        /// Sends session stats and queries the latest version on its own thread. Any exception is
        /// swallowed, so a failure here cannot end the process.
        /// </summary>
        private void doregisterStats()
        {
            try
            {
                StatsManager.trackAction("Flow 2.0", "LessonBuilder " + StatsManager.getAppVersion());
                StatsManager.trackEvent("LB Session", "Init", Environment.OSVersion + " - " + ((Environment.Is64BitOperatingSystem) ? "64bit" : "32bit"));
				Version ver = Assembly.GetExecutingAssembly().GetName().Version;
				string version = string.Format("{0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build, ver.Revision);
				string idioma = "@" + Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
				OperatingSystem os = Environment.OSVersion;
				string appId = "30";
				string OS = "LB Windows";
				// The platform label defaults to Windows and is replaced when the platform helper
				// reports Mac or Linux.
				if (garviNo.Cornerstone.Utility.Platform.isMac)
				{
					OS = "LB Mac OS X";
				}
				else if (garviNo.Cornerstone.Utility.Platform.isLinux)
				{
					OS = "LB Linux";
				}
				string aa = A2AUtils.GetLastVersion(appId, version + idioma, os + "", OS);
			}
            catch (Exception e)
            {
                //error comunicando con la matriz
            }
        }

        /// <summary>
        /// Turns the stored locale into a full culture name and applies it to both culture settings
        /// of this thread. Values of three or more characters, such as "es-ES", are used unchanged.
        /// </summary>
        private void ConfigureLocale()
        {
            var culture = TBGlobalConfig.getLocale();

            // With no stored locale, the thread culture name is taken, e.g. "es-ES". It is kept if
            // fromDisambiguatedToAmbiguous has a non-empty entry for it. Otherwise its two-letter
            // language is mapped back to a full name, and en-US is used when that fails or comes
            // back empty.
            if (string.IsNullOrEmpty(culture))
            {
                culture = (System.Threading.Thread.CurrentThread.CurrentCulture).ToString();
                string c = string.Empty;
                try
                {
                    c = LocalizationUtils.fromDisambiguatedToAmbiguous[culture];
                }
                catch (Exception ex)
                {
                    c = string.Empty;
                }

                if (string.IsNullOrEmpty(c))
                {
                    try
                    {
                        culture = LocalizationUtils.fromAmbiguougToDisambiguated[Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName];
                        if (string.IsNullOrEmpty(culture))
                        {
                            culture = "en-US";
                        }
                    }
                    catch
                    {
                        culture = "en-US";
                    }
                }
            }
            else if (culture.Length < 3)
            {
                // A two-letter value such as "es" is mapped to a full culture name; if the lookup
                // throws, en-US is used.
                try
                {
                    culture = LocalizationUtils.fromAmbiguougToDisambiguated[culture];
                }
                catch (Exception ex)
                {
                    culture = "en-US";
                }
            }
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
        }
        /// <summary>
        /// Creates base_folder if needed, then a subfolder named by the current tick count, trying
        /// again until the clock yields an unused name. On any error the failure is logged and the
        /// system temp folder is used instead, so temp_folder always points at a folder the rest of
        /// startup can use.
        /// </summary>
        private void _configureTempPath()
        {
            try
            {
                if (!Directory.Exists(TBGlobalConfig.base_folder))
                {
                    Directory.CreateDirectory(TBGlobalConfig.base_folder);
                }
                string outputPath = TBGlobalConfig.base_folder + DateTime.Now.Ticks.ToString() + Path.DirectorySeparatorChar;

                //we look for a non-existing folder
                while (Directory.Exists(outputPath))
                {
                    outputPath = TBGlobalConfig.base_folder + DateTime.Now.Ticks.ToString() + Path.DirectorySeparatorChar;
                }
                Directory.CreateDirectory(outputPath);
                TBGlobalConfig.temp_folder = outputPath;
            }
            catch (Exception ex)
            {
                log.Error("Cannot create stage folder", ex);
                TBGlobalConfig.temp_folder = Path.GetTempPath();
            }
        }

        /// <summary>
        /// Copies print and import capabilities from the platform utilities into the TBGlobalConfig
        /// flags, then points the image utilities at the stage and gallery folders. The office
        /// utilities get the stage folder only when import reports at least one capability.
        /// </summary>
        public void ConfigureOSUtilsHandler(ConfigureOSUtilsMessage msg)
        {
            List<FlowCapabilities> capabilities;

            //print
            capabilities = ApplicationContainer.Instance.ResolveConcrete<IPrintUtils>().GetPrintCapabilities();
            TBGlobalConfig.PreviewAvailable = capabilities.Contains(FlowCapabilities.Preview);
            TBGlobalConfig.PrintAvailable = capabilities.Contains(FlowCapabilities.Print);
            capabilities = ApplicationContainer.Instance.ResolveConcrete<IImportPPTUtils>().GetImportPPTCapabilities();
            TBGlobalConfig.ImportFromPPTAvailable = capabilities.Contains(FlowCapabilities.ImportFromPPT);
            if ((capabilities != null) && (capabilities.Count > 0))
            {
                ApplicationContainer.Instance.ResolveConcrete<IOfficeUtils>().SetTempFolder(TBGlobalConfig.temp_folder);
            }

            
            BaseImageUtils.TempImagePath = TBGlobalConfig.temp_folder;
            BaseImageUtils.GalleryPath = TBGlobalConfig.GalleryFolder;

        }
		/// <summary>
		/// Does the same work as ConfigureOSUtilsHandler when called directly, but always gives the
		/// office utilities the stage folder.
		/// </summary>
		public void ConfigureOSUtils()
		{
			List<FlowCapabilities> capabilities;

			//print
			capabilities = ApplicationContainer.Instance.ResolveConcrete<IPrintUtils>().GetPrintCapabilities();
			TBGlobalConfig.PreviewAvailable = capabilities.Contains(FlowCapabilities.Preview);
			TBGlobalConfig.PrintAvailable = capabilities.Contains(FlowCapabilities.Print);
			capabilities = ApplicationContainer.Instance.ResolveConcrete<IImportPPTUtils>().GetImportPPTCapabilities();
			TBGlobalConfig.ImportFromPPTAvailable = capabilities.Contains(FlowCapabilities.ImportFromPPT);

			BaseImageUtils.TempImagePath = TBGlobalConfig.temp_folder;
			BaseImageUtils.GalleryPath = TBGlobalConfig.GalleryFolder;
			ApplicationContainer.Instance.ResolveConcrete<IOfficeUtils>().SetTempFolder(TBGlobalConfig.temp_folder);
			BaseImageUtils.TempImagePath = TBGlobalConfig.temp_folder;
			BaseImageUtils.GalleryPath = TBGlobalConfig.GalleryFolder;
		}

        public static void RetrieveCommandLineArgs()
        {
            string openfilepath = string.Empty;

            if (Environment.GetCommandLineArgs().Length > 2)
            {
                log.Debug("RetrieveCommandLineArgs with args 0: -> " + Environment.GetCommandLineArgs()[0]);
                log.Debug("RetrieveCommandLineArgs with args 1: -> " + Environment.GetCommandLineArgs()[1]);
                log.Debug("RetrieveCommandLineArgs with args 2: -> " + Environment.GetCommandLineArgs()[2]);

                if (Environment.GetCommandLineArgs()[1].CompareTo("/open") == 0)
                {
                    openfilepath = Environment.GetCommandLineArgs()[2];
                    if (File.Exists(openfilepath))
                    {
                        TBGlobalConfig.HasCommandLineArgs = true;
                        TBGlobalConfig.CommandLineFilePath = openfilepath;
                    }
                }
            }
            else
            {
                log.Debug("RetrieveCommandLineArgs NO ARGUMENTS");
            }
        }
    }
}
