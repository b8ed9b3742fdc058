using System;
using System.IO;
using System.Reflection;
using System.Resources;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Properties;
using garviNo.Flow.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using FlowDomain;
using Spinnaker.Core;

namespace garviNo.Flow
{
    /// <summary>
    /// Application entry of Flow: after the platform start it loads the saved settings and the
    /// language, prepares the temp folders and host ids, registers the services the program
    /// resolves, asks for the licence and starts the session.
    /// </summary>
    public class FlowApplication : FlowBaseApplication
    {
        static garviNo.Cornerstone.Utility.ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(FlowApplication));

        readonly ResourceManager rm = new ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));

        /// <summary>
        /// The platform services Flow resolves by interface; their Linux classes live in the
        /// platform support assembly, which this assembly cannot name.
        /// </summary>
        static readonly Type[] PlatformUtilities = { typeof(IFileUtils), typeof(IOfficeUtils), typeof(IImportPPTUtils), typeof(ILicenseUtils) };

        public override string ShortInternalName
        {
            get { return "Flow 2"; }
        }
        public override string CurrentUsageContextKey
        {
            get { return "Flow"; }
        }
        public override string CurrentUsageContextValue
        {
            get { return "FlowSession"; }
        }
        public override int MaxStudentsInSession
        {
            get { return FlowBaseConfig.MaxStudentsAllowed; }
        }

        public override void Start()
        {
            log.Debug("Flow app starting...");
            base.Start();

            // FlowLicenseManager, FlowDomain and the file dialogs take the string table from the
            // container, so it is registered before any of them is built.
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<ResourceManager>(rm);

            LoadSettings();
            FlowBaseConfig.InitLocales();

            _configureTempPath();
            BrowserBridge.defaultRenderPath = FlowBaseConfig.temp_folder;
            SpinnakerConfiguration.CurrentConfig.DefaultViewsFolderName = "FlowViews";

            RegisterPlatformUtilities();

            // HostId falls back to the startup time if the fingerprint service is missing or
            // throws, as in the other programs.
            FlowBaseConfig.HostId = DateTime.UtcNow.ToString();
            try
            {
                FlowBaseConfig.HostId = ApplicationContainer.Instance.ResolveConcrete<IFingerprint>().FingerprintValue;
            }
            catch (Exception)
            {
            }
            FlowBaseConfig.HostHardwareId = ApplicationContainer.Instance.ResolveConcrete<ILicenseUtils>().GetHostHardwareId();

            StatsManager.initialize(FlowBaseConfig.HostId.GetHashCode().ToString(), "-");
            FlowStatsManager.handleOfflineUsage();

            FlowLicenseManager licenseManager = new FlowLicenseManager();
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<FlowLicenseManager>(licenseManager);
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<WorkspaceController>(new WorkspaceController());
            StartUrlServer();
            SessionController sessionController = new SessionController();
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<SessionController>(sessionController);

            // The licence is found on a thread of its own, which tells the session controller when
            // it is done, so the controller is registered first.
            licenseManager.RequestLicense();
            sessionController.StartSession();
        }

        /// <summary>
        /// Starts the URL server that vote:// links reach Flow through, hands its launch, prepare
        /// and clear requests to the session controller as messages, and publishes the port it
        /// took (flow_rt.dat) for the link handler.
        /// </summary>
        public static HttpLiteURLServer StartUrlServer()
        {
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            HttpLiteURLServer.questionLaunchRequest += (source, question) => router.HandleMessage(new UrlQuestionLaunchRequestMessage { source = source, question = question });
            HttpLiteURLServer.questionPrepareRequest += (source, question) => router.HandleMessage(new UrlQuestionPrepareRequestMessage { source = source, question = question });
            HttpLiteURLServer.clearRequest += source => router.HandleMessage(new UrlClearRequestQuestionMessage { source = source });
            HttpLiteURLServer server = new HttpLiteURLServer();
            server.startListening();
            FlowBaseConfig.httpVotingInterfacePort = server.portNumber;
            return server;
        }

        /// <summary>
        /// Copies the saved user settings into the process-wide configuration. The language is
        /// read by InitLocales itself.
        /// </summary>
        private void LoadSettings()
        {
            Settings settings = Settings.Default;
            FlowBaseConfig.Lenguage = settings.Lenguage;
            FlowBaseConfig.HideStudentId = settings.hideStudentId;
            FlowBaseConfig.ShowHelpOnStart = settings.showHelpOnStart;
            FlowBaseConfig.SortMobiReportsBySurname = settings.mobiOrderBySurname;
            FlowBaseConfig.Auto_Minimize_Ui = settings.auto_minimize_ui;
            FlowBaseConfig.Auto_Save_Enabled = settings.auto_save_enabled;
            FlowBaseConfig.Auto_Save_Folder = settings.auto_save_folder;
            FlowBaseConfig.disableOfficeWarnings = settings.disableOfficeWarnings;
            FlowBaseConfig.EnableLargeHallCpsSupport = settings.enable_large_hall_cps_support;
            FlowBaseConfig.ShowResultsOnFinish = settings.showResultsOnFinish;
            FlowBaseConfig.RemoteDeviceId = settings.lastRemoteId;
            FlowBaseConfig.RemoteDeviceEnabledByUser = settings.remoteDeviceEnabledByUser;
            FlowBaseConfig.ShowNotifications = settings.ShowNotifications;
            FlowBaseConfig.ShowVpadNotifications = settings.ShowVpadNotifications;
            FlowBaseConfig.DevicesCapabilities = (FlowDevicesCapabilities)settings.DevicesCapabilities;
            FlowBaseConfig.AssistedRegistryAutoAdvanceTime = settings.AssistedRegistryAutoAdvanceTime;
            FlowBaseConfig.SelectedReport = (FlowReportType)settings.ReportSelected;
            FlowBaseConfig.UseLicenseServer = settings.useLicenseServer;
            FlowBaseConfig.LicenseServerUrl = settings.licenseServerURL;
            FlowBaseConfig.LicenseServerType = settings.licenseServerType;

            FlowBaseConfig.Vpad_SessionName = settings.vpad_sessionName;
            FlowBaseConfig.Vpad_IconIndex = settings.vpad_iconIndex;
            FlowBaseConfig.Vpad_HighQualityEncoding = settings.vpad_highQualityEncoding;
            FlowBaseConfig.Vpad_UsePassword = settings.vpad_use_password;
            FlowBaseConfig.Vpad_SessionPassword = settings.vpad_session_password;
            FlowBaseConfig.Vpad_EnableBroadcast = settings.vpad_enableBroadcast;
            // Mono's settings provider saves settings that were read but never set as empty
            // values, so an empty relay address keeps the configured one.
            if (!string.IsNullOrEmpty(settings.vpad_relayUrl))
            {
                FlowBaseConfig.Vpad_RelayUrl = settings.vpad_relayUrl;
            }
            DomainConfig.Vpad_PictureQuality = settings.vpad_pictureQuality;

            DomainConfig.Grading_max = settings.grading_max;
            DomainConfig.Grading_min = settings.grading_min;
            DomainConfig.Grading_Decimal_Places = settings.grading_decimal_places;
        }

        /// <summary>
        /// Each run gets its own folder under temp_base_folder, named by clock ticks and ending in a
        /// separator, since callers append file names to it; the vPad image server's folder sits
        /// inside it.
        /// </summary>
        private void _configureTempPath()
        {
            try
            {
                string outputPath = FlowBaseConfig.temp_base_folder + Path.DirectorySeparatorChar + DateTime.Now.Ticks.ToString() + Path.DirectorySeparatorChar;
                while (Directory.Exists(outputPath))
                {
                    outputPath = FlowBaseConfig.temp_base_folder + Path.DirectorySeparatorChar + DateTime.Now.Ticks.ToString() + Path.DirectorySeparatorChar;
                }
                Directory.CreateDirectory(outputPath);
                FlowBaseConfig.temp_folder = outputPath;
            }
            catch (Exception ex)
            {
                log.Error("Cannot create stage folder", ex);
                FlowBaseConfig.temp_folder = Path.GetTempPath();
            }
            FlowBaseConfig.temp_http_folder = FlowBaseConfig.temp_folder + "http_server";
            Directory.CreateDirectory(FlowBaseConfig.temp_http_folder);
            BaseImageUtils.TempImagePath = FlowBaseConfig.temp_folder;
            // The constructed-response gallery, as the TestBuilder's: the Gallery folder beside this assembly.
            BaseImageUtils.GalleryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "Gallery" + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Registers, for each utility interface, the first type of the platform support assembly
        /// that implements it, the way the platform configuration itself is found.
        /// </summary>
        private void RegisterPlatformUtilities()
        {
            foreach (Type utility in PlatformUtilities)
            {
                foreach (Type type in PlatformSupportAssembly.GetTypes())
                {
                    if (utility.IsAssignableFrom(type) && type.IsClass && !type.IsAbstract)
                    {
                        log.Debug("Using " + type.Name + " as " + utility.Name);
                        ApplicationContainer.Instance.RegisterTypeAsSingleton(utility, type);
                        break;
                    }
                }
            }
        }
    }
}
