/*
 * Backs an options menu whose public methods either post window or session messages through a
 * message router or start an external process. The menu labels are loaded from the resource
 * manager in the constructor and loaded again whenever a language-change message arrives. Several
 * actions resolve SessionController from ApplicationContainer for one of two reasons: to skip the
 * action while a modal window is visible, or to reach the current session and the device managers.
 * Help picks a culture-specific PDF guide, falls back to a generic one, and passes the path to
 * OpenUrl, which chooses a launcher for each platform.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using FlowDomain;
using Platform = garviNo.Cornerstone.Utility.Platform;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;

namespace garviNo.Flow.ViewModels
{
    public class OptionsViewModel : FlowViewModel
    {
        #region members

        /// <summary>
        /// Resolved from the container in the field initializer, which runs before the constructor
        /// body. Some methods below post through the static FlowViewModel.messageRouter instead of
        /// this field.
        /// </summary>
        private readonly IMessageRouter _messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

        /// <summary>
        /// Checked only as an early-return guard in OpenTagEditor. Nothing in this class sets it,
        /// so it stays false unless it is set from outside.
        /// </summary>
        private bool _tagEditorDisabled;
        public bool TagEditorDisabled
        {
            get { return _tagEditorDisabled; }
            set { SetProperty(ref _tagEditorDisabled, value); }
        }

        private string _openTagEditorLabel;
        public string OpenTagEditorLabel
        {
            get { return _openTagEditorLabel; }
            set { SetProperty(ref _openTagEditorLabel, value); }
        }

        private bool _openLmsDisabled;
        public bool OpenLmsDisabled
        {
            get { return _openLmsDisabled; }
            set { SetProperty(ref _openLmsDisabled, value); }
        }

        private string _openLmsConnectLabel;
        public string OpenLmsConnectLabel
        {
            get { return _openLmsConnectLabel; }
            set { SetProperty(ref _openLmsConnectLabel, value); }
        }

        private string _openSettingsLabel;
        public string OpenSettingsLabel
        {
            get { return _openSettingsLabel; }
            set { SetProperty(ref _openSettingsLabel, value); }
        }

        private string _openVpadSettingsLabel;
        public string OpenVpadSettingsLabel
        {
            get { return _openVpadSettingsLabel; }
            set { SetProperty(ref _openVpadSettingsLabel, value); }
        }

        private string _loadTestLabel;
        public string LoadTestLabel
        {
            get { return _loadTestLabel; }
            set { SetProperty(ref _loadTestLabel, value); }
        }

        private string _loadSessionLabel;
        public string LoadSessionLabel
        {
            get { return _loadSessionLabel; }
            set { SetProperty(ref _loadSessionLabel, value); }
        }

        private string _ApplicationExitLabel;
        public string ApplicationExitLabel
        {
            get { return _ApplicationExitLabel; }
            set { SetProperty(ref _ApplicationExitLabel, value); }
        }

        private string _AboutThisLabel;
        public string AboutThisLabel
        {
            get { return _AboutThisLabel; }
            set { SetProperty(ref _AboutThisLabel, value); }
        }

        private string _HelpLabel;
        public string HelpLabel
        {
            get { return _HelpLabel; }
            set { SetProperty(ref _HelpLabel, value); }
        }

        private string _DetectDevicesLabel;
        public string DetectDevicesLabel
        {
            get { return _DetectDevicesLabel; }
            set { SetProperty(ref _DetectDevicesLabel, value); }
        }

        /// <summary>
        /// Guards both LoginWindows and ApplicationExit, so setting it to true blocks the homework
        /// window and the exit request together. Nothing in this class assigns it.
        /// </summary>
        private bool _loadHomeworkDisabled;
        public bool LoadHomeworkDisabled
        {
            get { return _loadHomeworkDisabled; }
            set { SetProperty(ref _loadHomeworkDisabled, value); }
        }

        private string _loadHomeworkLabel;
        public string LoadHomeworkLabel
        {
            get { return _loadHomeworkLabel; }
            set { SetProperty(ref _loadHomeworkLabel, value); }
        }

        private string _labelLoadLicense;
        public string LabelLoadLicense
        {
            get { return _labelLoadLicense; }
            set { SetProperty(ref _labelLoadLicense, value); }
        }

        /// <summary>
        /// Holds the inverse of the configuration flag and is read once at construction, so it does
        /// not change if the config changes later. For example, NewVersionAvailable = true gives
        /// false here.
        /// </summary>
        private bool _NotAviableNewVersion;
        public bool NotAviableNewVersion
        {
            get { return _NotAviableNewVersion; }
            set { SetProperty(ref _NotAviableNewVersion, value); }
        }

        private string _GetNewVersionLabel;
        public string GetNewVersionLabel
        {
            get { return _GetNewVersionLabel; }
            set { SetProperty(ref _GetNewVersionLabel, value); }
        }
        #endregion

        /// <summary>
        /// ChangeStringsLocalization is sealed in this class, so this call always runs the version
        /// below. The labels are filled first, then a fresh PopUpViewModel is created, then the
        /// version flag is set.
        /// </summary>
        public OptionsViewModel ()
		{
			ChangeStringsLocalization();
            PopUpViewModel = new PopUpViewModel();
            NotAviableNewVersion = !FlowBaseConfig.NewVersionAvailable;
		}
        #region Methods
        /// <summary>
        /// The order is: open the tag editor window, then ask for the main window to be minimised
        /// with the status name "EditingTag" (the enum's ToString), then switch the current
        /// session's status. Returns without doing anything while TagEditorDisabled is true.
        /// </summary>
        public void OpenTagEditor()
        {
            if (TagEditorDisabled)
                return;
            _messageRouter.HandleMessage(new EventWindowsTagEditorMessage { Event = FlowUtils.EventWindows.Open });
            _messageRouter.HandleMessage(new MinimiceMainMessage { aplicationStatus = FlowSessionStatus.EditingTag.ToString() });
            // SessionController is resolved on every call rather than cached, so this always reads
            // whatever session is current at that moment.
            FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            currentSession.ChangeStatusToEditingTag();
        }

        public void OpenLmsConnect()
        {

        }

        /// <summary>
        /// The request is dropped silently while SessionController reports a visible modal window,
        /// so the settings panel can't open on top of one.
        /// </summary>
        public void OpenSettingsPanel()
        {
            if (!ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible)
            {
                _messageRouter.HandleMessage(new EventWindowsSettingsPanelMessage
                {
                    Event = FlowUtils.EventWindows.Open
                });
            }
        }

        /// <summary>
        /// Unlike OpenSettingsPanel, this method has no modal-window check and always posts the
        /// open event.
        /// </summary>
        public void OpenVpadSettingsPanel()
        {
            _messageRouter.HandleMessage(new EventWindowsSettingsVpadMessage
            {
                Event = FlowUtils.EventWindows.Open
            });
        }

        public void LoadTest()
        {
            _messageRouter.HandleMessage(new TestLoadMessage());
        }

        /// <summary>
        /// Opens the homework window. It is a no-op while LoadHomeworkDisabled is true.
        /// </summary>
        public void LoginWindows()
        {
            if (LoadHomeworkDisabled)
                return;
            _messageRouter.HandleMessage(new EventWindowsHomeworkMessage { Event = FlowUtils.EventWindows.Open });
        }

        /// <summary>
        /// Posts a question message instead of loading a session directly. The actual load is left
        /// to whichever handler receives LoadSessionQuestionMessage.
        /// </summary>
        public void LoadSession()
        {
            FlowViewModel.messageRouter.HandleMessage(new LoadSessionQuestionMessage());
        }

        /// <summary>
        /// Two guards run in order: first the homework flag, then the modal-window check. Only when
        /// both pass is a close request posted. The process is not ended in this method.
        /// </summary>
        public void ApplicationExit()
        {
            if (LoadHomeworkDisabled)
                return;
            if (!ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible)
            {
                FlowViewModel.messageRouter.HandleMessage(new TryCloseApplicationMessage());
            }
        }

        public void AboutThis()
        {
            FlowViewModel.messageRouter.HandleMessage(new EventWindowsAboutUsMessage
            {
                Event = FlowUtils.EventWindows.Open
            });
        }

        /// <summary>
        /// Builds the guide path from the assembly's directory and the UI language. For example,
        /// with directory /app and culture es-ES it tries /app/HelpUserGuide/user_guide_es.pdf. If
        /// that file does not exist it uses /app/HelpUserGuide/user_guide.pdf without checking that
        /// the fallback exists.
        /// </summary>
        public void Help()
        {
            // Get the path of specified file
            string filePath = null;
            string assemblyLocation = null;
            string assemblyModuleLocation = null;

            // Uses the full path of the first module of the executing assembly, so the guide is
            // looked up next to the binary and not in the working directory.
            assemblyModuleLocation = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            assemblyLocation = System.IO.Path.GetDirectoryName(assemblyModuleLocation);
            // Need to add the culture to the path to get the right documentation
            string userCulture = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // TwoLetterISOLanguageName reduces a culture such as en-US to "en", so regional
            // variants share one guide file.
            String filePathTemp = assemblyLocation + 
                System.IO.Path.DirectorySeparatorChar +
                "HelpUserGuide" +
                System.IO.Path.DirectorySeparatorChar + 
                "user_guide_" + 
                userCulture +
                ".pdf";

            log.Debug("Open Help file: Locatioin --> " + filePathTemp);
            // This existence check is the only thing that decides between the localised guide and
            // the generic one.
            if (System.IO.File.Exists(filePathTemp))
            {
                log.Debug("Open Help file: Locatioin --> FILE EXISTS");
            }
            else
            {
                filePathTemp = assemblyLocation + 
                    System.IO.Path.DirectorySeparatorChar +
                    "HelpUserGuide"+ 
                    System.IO.Path.DirectorySeparatorChar +
                    "user_guide.pdf";
                log.Debug("Open Help file: Default file, selected locale not available");
            }
            filePath = filePathTemp;

            PlatformID platform = Environment.OSVersion.Platform;
            // Environment.OSVersion.Platform can report Unix on macOS, so both values are
            // accepted, but only when Platform.isMac also holds.
            if((platform == PlatformID.MacOSX && Platform.isMac) ||
                (platform == PlatformID.Unix && Platform.isMac))
            {
                // temp_folder is joined by plain concatenation, so it must already end with a
                // separator. The copy overwrites any earlier guide.pdf. It runs outside OpenUrl's
                // try block, so a missing source file makes Help throw.
                string pathToGuide = FlowBaseConfig.temp_folder + "guide.pdf";
                System.IO.File.Copy(filePath, pathToGuide, true);
                filePath = pathToGuide;
            }
            OpenUrl(filePath);
              
        }

        /// <summary>
        /// Starts the platform's viewer for a path or URL. Every failure is caught and logged, so
        /// the caller never sees an exception and gets no result showing whether anything opened.
        /// </summary>
        private static void OpenUrl(string url)
        {
            try
            {
                log.Debug("OpenURL: Process.Start using path --> " + url);
                Process OSProcess;
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Win32S:
                    case PlatformID.Win32Windows:
                    case PlatformID.Win32NT:
                    case PlatformID.WinCE:
                        // Windows-family platforms hand the path straight to Process.Start.
                        OSProcess = System.Diagnostics.Process.Start(url);
                        break;

                    case PlatformID.Unix:
                    case PlatformID.MacOSX:
                        //default pdf reader for Mac
                        if (Platform.isMac)
                        {
                            // With UseShellExecute off, "open" runs as an executable and receives
                            // the path as its argument.
                            var psi = new ProcessStartInfo("open", url)
                            {
                                UseShellExecute = false
                            };
                            OSProcess = System.Diagnostics.Process.Start(psi);
                        }
                        else
                        {
                            // try the default method for opening a file on Linux
                            // It uses xdg-open ( http://freedesktop.org/wiki/Software/xdg-utils )  in all distros
                            try
                            {
                                // On non-Mac Unix, each opener in the chain (xdg-open, gnome-open,
                                // gvfs-open, kde-open, exo-open) is tried only when the previous
                                // Process.Start threw.
                                var psi = new ProcessStartInfo("xdg-open", url)
                                {
                                    UseShellExecute = false
                                };
                                OSProcess = System.Diagnostics.Process.Start(psi);
                            }
                            catch (Exception firstException)
                            {
                                log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using xdg-open Excpt--> " + firstException.ToString());
                                // try with different system commands
                                try
                                {
                                    // Gnome specific 
                                    var psi = new ProcessStartInfo("gnome-open", url)
                                    {
                                        UseShellExecute = false
                                    };
                                    OSProcess = System.Diagnostics.Process.Start(psi);
                                }
                                catch (Exception second)
                                {
                                    log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using gnome-open Excpt--> " + firstException.ToString());
                                    // try with different system commands
                                    try
                                    {   // Gnome specific 
                                        var psi = new ProcessStartInfo("gvfs-open", url)
                                        {
                                            UseShellExecute = false
                                        };
                                        OSProcess = System.Diagnostics.Process.Start(psi);
                                    }
                                    catch (Exception third)
                                    {
                                        log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using gvfs-open Excpt--> " + firstException.ToString());
                                        // try with different system commands
                                        try
                                        {   // KDE specific 
                                            var psi = new ProcessStartInfo("kde-open", url)
                                            {
                                                UseShellExecute = false
                                            };
                                            OSProcess = System.Diagnostics.Process.Start(psi);
                                        }
                                        catch (Exception fourth)
                                        {
                                            log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using kde-open Excpt--> " + firstException.ToString());
                                            // XFCE specific 
                                            try
                                            {
                                                var psi = new ProcessStartInfo("exo-open", url)
                                                {
                                                    UseShellExecute = false
                                                };
                                                OSProcess = System.Diagnostics.Process.Start(psi);
                                            }
                                            catch (Exception fifth)
                                            {
                                                // If every opener in the chain fails, the error is
                                                // logged and the method returns with nothing opened.
                                                // Nothing is rethrown.
                                                log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using exo-open Excpt--> " + firstException.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    default:
                        // Any other PlatformID value falls back to the same direct Process.Start
                        // call used on Windows.
                        OSProcess = System.Diagnostics.Process.Start(url);
                        break;
                }
            }
            catch (Exception generalException)
            {
                // Catches failures from the Windows, Mac and default branches. It logs the path
                // and the exception, and the exception is not rethrown.
                log.Error("OpenURL: UNABLE TO CALL PROCESS.START using path & ProcessStartInfo --> " + url);
                log.Error("Stack trace --> " , generalException);
            }
        }

        /// <summary>
        /// The order is: hide all windows, move to the sending page with the session and detection
        /// flags set, then run detection on the flow device manager followed by the vpad manager.
        /// </summary>
        public void DetectDevices()
        {
            FlowViewModel.messageRouter.HandleMessage(new HideAllWindowsMessage());
            FlowViewModel.messageRouter.HandleMessage(new GotoPageWindowsSendingMessage { loadSession = true, detectDevices = true });
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().flowDeviceManager.DetectDevices();
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().vPadManager.DetectDevices();

        }

        /// <summary>
        /// Starts the configured update URL. There is no try block here, so a failure in
        /// Process.Start reaches the caller.
        /// </summary>
        public void GetNewVersion()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(FlowBaseConfig.NewVersionUrl);
            Process.Start(startInfo);
        }

        public void LoadLicenseInfo()
        {
            _messageRouter.HandleMessage(new EventwindowsLicenseInfoMessage(FlowUtils.EventWindows.Open));
        }
#endregion
        #region Message handling

        /// <summary>
        /// Reloads every label, so a language change takes effect without rebuilding the view
        /// model.
        /// </summary>
        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Reassigns all thirteen menu labels from the resource manager. The silentChange argument
        /// is not read here.
        /// </summary>
        public override sealed void ChangeStringsLocalization(bool silentChange = false)
        {
            OpenTagEditorLabel = rm.GetString("optvm_question_generator");
            OpenLmsConnectLabel = rm.GetString("optvm_conf_connect");
            LoadHomeworkLabel = rm.GetString("optvm_load_homework");
            OpenSettingsLabel = rm.GetString("optvm_general_options");
            OpenVpadSettingsLabel = rm.GetString("optvm_vpad_settings");
            LoadTestLabel = rm.GetString("optvm_load_test");
            LoadSessionLabel = rm.GetString("optvm_load_sesion");
            LabelLoadLicense = rm.GetString("optvm_load_license_info");
            ApplicationExitLabel = rm.GetString("optvm_aplication_exit");
            AboutThisLabel = rm.GetString("optvm_about_this");
            HelpLabel = rm.GetString("optvm_help");
            DetectDevicesLabel = rm.GetString("optvm_detect_devices");
            GetNewVersionLabel = rm.GetString("main_tm_app_needs_update");
        }


        /// <summary>
        /// Touch mode changes nothing in this view model.
        /// </summary>
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        #endregion

        #region PopUpViewModel

        /// <summary>
        /// A new instance is created in the constructor. The setter allows another popup to be
        /// swapped in and bound.
        /// </summary>
        private PopUpViewModel _popUpViewModel;
        public PopUpViewModel PopUpViewModel 
        {   get { return _popUpViewModel; }
            set
            {
                SetProperty(ref _popUpViewModel, value);
            }
        }
        #endregion
        #region Alert
        /// <summary>
        /// Not set anywhere in this class.
        /// </summary>
        private bool _showAlert;
        public bool ShowAlert 
        {
            get { return _showAlert; }
            set { SetProperty(ref _showAlert, value); }
        }
        #endregion
        /// <summary>
        /// Closing holds nothing to release here, so the override is empty.
        /// </summary>
        public override void Close()
        {
        }
    }

}
