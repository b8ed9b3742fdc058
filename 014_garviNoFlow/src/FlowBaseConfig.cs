/*
 * Holds process-wide settings as static members, mostly public mutable fields with defaults that
 * any code can read or overwrite. Two port properties write every assignment to an INI file in the
 * temp folder. InitLocales chooses the UI language from saved settings or the current thread's
 * culture, saves a newly chosen language back, and sets the calling thread's cultures. Path
 * helpers build resource file paths next to the executing assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Properties;
using FlowDomain;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;

namespace garviNo.Flow
{
	public static class FlowBaseConfig
	{
		private static Dictionary<string, int> availableLocales;
		public static DateTime ExpireDate = new DateTime(2211, 11, 11);
        public static string RemoteDeviceId;
        public static bool RemoteDeviceEnabled = false;
        public static bool RemoteDeviceEnabledByUser = false;
        public static bool EnableRemoteVPADs = false;
        public static bool HideStudentId = false;
        public static bool AllowAnonUsers = true;
        public static int StudentIdLength = 2;
        public static bool EnableSelfRegister = false;
        public static int SortMobiReportsBySurname = 1;
        public static bool InternetConnectionAvailable = true;
        public static bool UseDoubleBuffering = true;
        public static bool CpsSessionIsDirty = false;
        public static bool IgnoreCpsJoins = false;
        public static int CpsDevicesKnown = 0;
        public static bool CpsReceiverPresent = false;
        public static bool PrsReceiverPresent = false;
        public static bool CpsIrReceiverPresent = false;
        public static bool NewVersionAvailable = false;
        public static string NewVersionUrl;
        public static string NewVersionNotes;
        public static bool ShowResultsOnFinish = false;
        public static bool TipsEnabled = false;
        public static int MaxStudentsAllowed = 9999;
        public static int MaxVpadsAllowed = 500;
        public static bool DissableOfficeWarnings = false;
        public static bool ShowHelpOnStart = true;
        public static bool EnableLargeHallCpsSupport = true;
        public static bool UseLicenseServer = false;
        public static string HostId;
        public static string HostHardwareId;
        public static string LicenseServerUrl;
        public static int LicenseServerType = 0;
        
        public static bool Vpad_EnableBroadcast = true;
        public static bool Vpad_HighQualityEncoding = false;
        public static int Vpad_IconIndex = 0;
        public static bool Vpad_UsePassword = false;
        public static string Vpad_CurrentLocalSessionId;
        public static string Vpad_SessionName;
        public static string Vpad_SessionPassword;
        /// <summary>
        /// Address of the AlraNia relay the vPads reach the session through (scheme, host, port and
        /// base path of its Connect call).
        /// </summary>
        public static string Vpad_RelayUrl = "http://127.0.0.1:8080/AlraNiaGlobal";

        public static bool disableOfficeWarnings = false;
        public static int Screen_Dpi = 96;
        public static double Font_factor = 1;
        public static string Auto_Save_Folder;
        public static bool Auto_Save_Enabled = false;
        public static bool Auto_Minimize_Ui = false;
        public static bool ApplicationBloket = false;
        public static int CurrentDeviceManagerPort = 64211;
        public static int AssistedRegistryAutoAdvanceTime = 5000;
        public static bool Conect = false;
        /// <summary>
        /// Static field initializers run in textual order, so temp_folder and temp_http_folder can
        /// read temp_base_folder only because it is declared first; moving it below them would
        /// leave them built from null. GetTempPath ends with a separator, so a temp path of
        /// C:\Temp\ gives C:\Temp\flow2_stage.
        /// </summary>
        public static string temp_base_folder = Path.GetTempPath() + "flow2_stage";
        public static string temp_folder = temp_base_folder;
        public static string temp_http_folder = temp_folder + "http_server";

        /// <summary>
        /// InitLocales sets Lenguage only when it derives a new language; it sets IsoLenguage on
        /// every path.
        /// </summary>
        public static string Lenguage = String.Empty;
        public static string IsoLenguage = String.Empty;
        public static bool SessionSaved = false;
        public static bool FlowFirstTime = true; //need to show help menu to new customer (HelpMenuCommand)

        #region New version changes
        public static bool ShowNotifications = true;
        public static bool ShowVpadNotifications = true;
        public static int ShowHwAdviceOnLimitLowerThan = 10;
        public static bool ImportFromPPTAvailable = false;
        #endregion

        public static FlowReportType SelectedReport = FlowReportType.Bars;
        public static FlowDevicesCapabilities DevicesCapabilities = FlowDevicesCapabilities.Unknown;
        public static string SelectedHomeWorkServerUrl = String.Empty;
        public static bool TouchMode = false;
        public static bool TeacherAtention = false;
        public static bool OperationInProcess = false;

        /// <summary>
        /// The setter stores the value first and then rewrites the INI entry, so if saving throws,
        /// the field already holds the new port and the exception reaches the caller.
        /// </summary>
        public static int httpVotingInterfacePort
        {
            get { return _httpVotingInterfacePort; }
            set
            {
                _httpVotingInterfacePort = value;
                saveTCPPortSetting("httpVotingInterfacePort", _httpVotingInterfacePort);
            }
        }

        /// <summary>
        /// Works like httpVotingInterfacePort, under the key workspaceInterfacePort.
        /// </summary>
        public static int workspaceInterfacePort
        {
            get { return _workspaceInterfacePort; }
            set
            {
                _workspaceInterfacePort = value;
                saveTCPPortSetting("workspaceInterfacePort", _workspaceInterfacePort);
            }
        }
        public static int numOfRisHands = 0; // for showing in HandRaisedWindow "x Student hands raised"

        /// <summary>
        /// Both backing fields start at 0; the getters only return these fields and never read the
        /// INI file.
        /// </summary>
        private static int _httpVotingInterfacePort;
        private static int _workspaceInterfacePort;

        private static string _imageNotAvailableFileName ="imagenotfound.png";
        public static string HomeworkDownloadRequestXml = "<?xml version='1.0' encoding='utf-8'?><GetHomeworkSession xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:noNamespaceSchemaLocation='../xsd/GetHomework.xsd'><homeworkId>homeworkIdValue</homeworkId><password>passwordValue</password></GetHomeworkSession>";

        #region Default images
        /// <summary>
        /// Evaluated once when the type initializes, using the directory of the executing
        /// assembly's first module; GetImageNotAvailableFullPath uses Assembly.Location instead and
        /// is computed on each call.
        /// </summary>
        public static string DefaultConstructedImage = Path.GetDirectoryName(
            Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                                                       Path.DirectorySeparatorChar + "Resources" +
                                                       Path.DirectorySeparatorChar + "White_background.png";
        #endregion

        #region Locale Languages support
        /// <summary>
        /// Affects only the thread that calls it, because both cultures are set on
        /// Thread.CurrentThread.
        /// </summary>
        public static void InitLocales()
        {
            availableLocales = LocalizationUtils.getAvailableLocales();

            try
            {
                // A saved, non-empty ISO code is kept as it is; the detection and saving below run
                // only when nothing is saved.
                IsoLenguage = Settings.Default.IsoLenguage;

                if (string.IsNullOrEmpty(IsoLenguage))
                {

                    // Maps the full culture name, such as es-ES, to a short code. A code missing
                    // from LocalizationUtils.availableLocales becomes "en", and any exception from
                    // the lookup clears res so the fallback below runs.
                    String systemLang = Thread.CurrentThread.CurrentCulture.ToString();

                    String res;

                    try
                    {
                        res = LocalizationUtils.fromDisambiguatedToAmbiguous[systemLang];
                        if (!LocalizationUtils.availableLocales.Values.Contains(res))
                        {
                            res = "en";
                        }
                    }
                    catch (Exception e)
                    {
                        res = string.Empty;
                    }

                    // Fallback: if the two-letter language name, for example es from es-MX, is a
                    // key in fromAmbiguougToDisambiguated with a non-empty value, that two-letter
                    // name is used; an empty value or any exception gives "en".
                    if (string.IsNullOrEmpty(res))
                    {
                        try
                        {
                            res =  LocalizationUtils.fromAmbiguougToDisambiguated[Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName];
                            if (string.IsNullOrEmpty(res))
                            {
                                res = "en";
                            }
                            else
                            {
                                res = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
                            }
                        }
                        catch (Exception d)
                        {
                            res = "en";
                        }
                    }
                    

                    IsoLenguage = res;

                    // Builds the display name from the lowercased native name and the code, so
                    // "en" gives "english (en)". Both values are then saved so that later starts
                    // take the early path.
                    var ci = System.Globalization.CultureInfo.GetCultureInfo(IsoLenguage);
                    Lenguage = ci.NativeName.ToLower()+" ("+IsoLenguage+")";


                    Settings.Default.IsoLenguage = IsoLenguage;
                    Settings.Default.Lenguage = Lenguage;
                    Settings.Default.Save();
                }
            }
            catch (Exception e)
            {
                // Any failure above, including GetCultureInfo rejecting the code or the settings
                // save throwing, sets the code to "en" without saving it.
                IsoLenguage = "en";
            }

            try
            {
                // Turns the ISO code back into a full culture name for the thread, defaulting to
                // "en" when the map has no entry.
                string thread_locale = "en";
                if (LocalizationUtils.fromAmbiguougToDisambiguated.ContainsKey(IsoLenguage))
                {
                    thread_locale = LocalizationUtils.fromAmbiguougToDisambiguated[IsoLenguage];
                }

                // The UI culture and the formatting culture are both set from the same name;
                // exceptions here are swallowed and leave any culture not yet assigned unchanged.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(thread_locale);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(thread_locale);
            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// Opens flow_rt.dat in the temp folder, deletes the old entry under the tcp section, adds
        /// the new value and saves. Any error is rethrown as a plain Exception whose message starts
        /// with "ERROR saving TCP settings:" followed by the original message.
        /// </summary>
        private static void saveTCPPortSetting(string name, int port)
        {
            try
            {
                IniParser ini = new IniParser(Path.GetTempPath() + "flow_rt.dat");
                ini.DeleteSetting("tcp", name);
                ini.AddSetting("tcp", name, port.ToString());
                ini.SaveSettings();
            }
            catch (Exception e)
            {
                throw new Exception("ERROR saving TCP settings:" + e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Gets the image not available full path.
        /// </summary>
        /// <returns></returns>
        public static string GetImageNotAvailableFullPath()
        {
            // Combines the directory of Assembly.Location, the Resources folder and
            // _imageNotAvailableFileName; the result is not checked for existence.
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar +
                       "Resources" + Path.DirectorySeparatorChar + _imageNotAvailableFileName;
            return path;
        }
    }
}
