/*
 * Backs a settings panel with a general tab and a vPad tab: it copies values from FlowBaseConfig,
 * DomainConfig and the application settings store into bindable properties, lets the view edit
 * them, and writes them back. The constructor loads the values once, and
 * HandlerOpenSettingsPanelMessage reloads them each time an OpenSettingsPanel event comes through
 * the message router. saveOptions first applies any language change to the calling thread's
 * culture and broadcasts it. It then starts a new thread on DoSaveOptionsWork, which clamps the
 * assisted-registration time, writes the edited values to FlowBaseConfig and the settings store,
 * saves, and sends a Close event. A language is chosen through two maps: display name to index in
 * availableLocales, then index to ISO code in LocalizationUtils.availableLocales.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Threading;
using garviNo.Flow.Services;
using garviNo.Flow.Messages;
using System.Windows.Input;
using garviNo.FlowUtils;

using garviNo.FlowUtils.Services;

using System.Web;
using garviNo.Cornerstone.Configuration;
using FlowDomain;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Label properties such as tShowHelp or AnnounceText are filled from resources by
    /// ChangeStringsLocalization. Most other properties mirror a configuration value and are only
    /// read back when the settings are saved.
    /// </summary>
    public class SettingsViewModel : FlowViewModel
    {

        #region vars
        /// <summary>
        /// Overlay used for the loading state. It is created in the constructor before anything
        /// else, because ShowLoading and HideLoading dereference it.
        /// </summary>
        private PopUpViewModel _popUpViewModel;
        /// <summary>
        /// Kept equal to PopUpViewModel.Show by ShowLoading and HideLoading, so the view can bind
        /// to the overlay state on this object.
        /// </summary>
        private bool _showAlert;
        /// <summary>
        /// Raw folder path, as set by the browse callback or reloaded from the settings store when
        /// the panel opens. The constructor leaves it null, so the save falls back to
        /// AutoSaveFolder through the ?? operator.
        /// </summary>
        private String path;
        /// <summary>
        /// ISO code of the language picked through setNewLanguage. saveOptions recomputes the code
        /// from currentLanguage rather than reading this field.
        /// </summary>
        private String IsoLenguage;
        /// <summary>
        /// Device profile number 0, 1 or 2. DevicesCapabilitiesSelected turns it into a label, and
        /// the save casts it to FlowDevicesCapabilities and compares it with the stored profile.
        /// </summary>
        private int DevicesCapabilities;
        private bool _haveWindowsCapabilities;
        #endregion

        /// <summary>
        /// Resolves the router, registers the panel-open handler, then loads every value.
        /// availableLocales must be filled before InitLocales runs, because InitLocales looks names
        /// up in it.
        /// </summary>
        public SettingsViewModel(){

            PopUpViewModel = new PopUpViewModel();
            messageRouter = ApplicationContainer.Instance.ResolveConcrete<Cornerstone.Messaging.IMessageRouter>();
            // Each later OpenSettingsPanel event reloads the values through this handler, so edits
            // that were never saved are discarded when the panel reopens.
            messageRouter.AddHandler<EventWindowsSettingsPanelMessage>(HandlerOpenSettingsPanelMessage);

            this.AutoSaveFolder = String.Empty;
            this.GeneralSettingsSelected = "0";
            this.GeneralSelected = "selected";
            this.VpadSelected = String.Empty;
            this.ShowHelp = FlowBaseConfig.ShowHelpOnStart;
            this.MinimizeUI = FlowBaseConfig.Auto_Minimize_Ui;
            this.HideStudentid = FlowBaseConfig.HideStudentId;
            this.RadioSelectedOptionValue = FlowBaseConfig.SortMobiReportsBySurname;
            // Only a provisional value: InitLocales, near the end of the constructor, replaces it
            // with the name derived from the stored ISO code.
            this.CurrentLanguage = FlowBaseConfig.Lenguage;            
            this.IsoLenguage = FlowBaseConfig.IsoLenguage;
            this.ShowResultsOnFinish = FlowBaseConfig.ShowResultsOnFinish;
            this.AutoSaveEnabled = FlowBaseConfig.Auto_Save_Enabled;
            this.AutoSaveFolder = FlowBaseConfig.Auto_Save_Folder;
            // Here the profile comes from the settings store. The panel-open handler reads it from
            // FlowBaseConfig instead.
            this.DevicesCapabilities = garviNo.Flow.Properties.Settings.Default.DevicesCapabilities;
            this.availableLocales = LocalizationUtils.getAvailableLocales();
            // ShowNotifications is assigned before ShowVpadNotifications. Its setter clears the
            // vPad flag when notifications are off, and the next line then puts back the stored
            // vPad value.
            this.ShowNotifications = FlowBaseConfig.ShowNotifications;
            this.ShowVpadNotifications = FlowBaseConfig.ShowVpadNotifications;

            this.Announce = FlowBaseConfig.Vpad_EnableBroadcast;
            this.NomSession = FlowBaseConfig.Vpad_SessionName;
            // The UsePassword setter updates Disabled and clears Password when it is false.
            // Password is assigned afterwards, so it ends up holding the stored password either
            // way.
            this.UsePassword = FlowBaseConfig.Vpad_UsePassword;
            this.Password = FlowBaseConfig.Vpad_SessionPassword;
            this.NomSession = FlowBaseConfig.Vpad_SessionName;
            this.cIcon = FlowBaseConfig.Vpad_IconIndex;
            this.Quality = FlowBaseConfig.Vpad_HighQualityEncoding;
            // The myValues setter also refreshes the recommended-size label. That label reads from
            // rm, so rm must already be usable at this point.
            this.myValues = FlowDomain.DomainConfig.Vpad_PictureQuality;
            // The stored time is 1000 times the edited value. Integer division truncates, so 5500
            // loads as 5, and saving writes it back as 5000.
            this.AssistedRegisterValues = FlowBaseConfig.AssistedRegistryAutoAdvanceTime / 1000;
            this.DisableOfficeWarnings = FlowBaseConfig.disableOfficeWarnings;

            // Turns the stored ISO code into a display name, falling back to English when the code
            // is empty or unknown.
            this.InitLocales(FlowBaseConfig.IsoLenguage);
            // The int goes through a string because DevicesCapabilitiesSelected takes the view's
            // string argument. The call also sets SelectedDevice.
            this.DevicesCapabilitiesSelected(DevicesCapabilities.ToString());

            // Turns the stored icon index into its key for the view, with a fallback when the
            // index is unknown.
            this.initIcons();
            this.UpdateRecommendedSizeLabel();

            // True only when the Office utilities report the ImportFromPPT capability.
            HaveWindowsCapabilities = ApplicationContainer.Instance.ResolveConcrete<IOfficeUtils>().GetOfficeCapabilities().Contains(FlowCapabilities.ImportFromPPT);
            
            // Without that capability the Office-warnings option is forced off in both
            // FlowBaseConfig and the panel. Because both are false, the save sees no change and
            // does not call DisableOfficeSecurityAdvise.
            if(!HaveWindowsCapabilities) {
                FlowBaseConfig.disableOfficeWarnings = false;                
                DisableOfficeWarnings = false;
            }                        
        }

        public PopUpViewModel PopUpViewModel
        {
            get
            {
                return _popUpViewModel;
            }
            set
            {
                SetProperty(() => PopUpViewModel, ref _popUpViewModel, value);
            }
        }
        
        public bool ShowAlert
        {
            get
            {
                return _showAlert;
            }
            set
            {
                SetProperty(() => ShowAlert, ref _showAlert, value);
            }
        }

        public bool HaveWindowsCapabilities {
            get { return _haveWindowsCapabilities; }
            set { SetProperty(() => HaveWindowsCapabilities, ref _haveWindowsCapabilities, value); }
        }

        /// <summary>
        /// Display name of the chosen language. It must be a key of availableLocales, because
        /// saveOptions and DoSaveOptionsWork index the map with it and would throw otherwise.
        /// </summary>
        private string currentLanguage;
        public string CurrentLanguage
        {
            get { return currentLanguage; }
            set { SetProperty(() => CurrentLanguage, ref currentLanguage, value); }  
        }
        /// <summary>
        /// Maps a display name to an index into LocalizationUtils.availableLocales, which in turn
        /// maps that index to an ISO code. Both maps are needed to go from "english (en)" to its
        /// code.
        /// </summary>
        private Dictionary<string, int> availableLocales;
        /// <summary>
        /// An iterator, so each enumeration by the view walks the dictionary as it is at that
        /// moment.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> AvailableLocales
        {
            get
            {
                foreach (KeyValuePair<string, int> ava in availableLocales)
                {
                    yield return ava;
                }
            }
        }

        private string _GeneralSelected;
        public string GeneralSelected
        {
            get { return _GeneralSelected; }
            set { SetProperty(() => GeneralSelected, ref _GeneralSelected, value); }
        }

        private string _VpadSelected;
        public string VpadSelected
        {
            get { return _VpadSelected; }
            set { SetProperty(() => VpadSelected, ref _VpadSelected, value); }
        }
        
        /// <summary>
        /// "0" for the general tab and "1" for the vPad tab. GeneralSelected and VpadSelected carry
        /// the matching "selected" marker.
        /// </summary>
        private string _GeneralSettingsSelected;
        public string GeneralSettingsSelected
        {
            get { return _GeneralSettingsSelected; }
            set { SetProperty(() => GeneralSettingsSelected, ref _GeneralSettingsSelected, value); }
        }


        private string _lTextSettings;
        public string lTextSettings
        {
            get { return _lTextSettings; }
            set { SetProperty(() => lTextSettings, ref _lTextSettings, value); }
        }

        private string _TextLanguage;
        public string TextLanguage
        {
            get { return _TextLanguage; }
            set { SetProperty(() => TextLanguage, ref _TextLanguage, value); }
        }


        #region string de control del ultimo remote device
        /// <summary>
        /// Only ever written to the settings store as lastRemoteId when saving. Nothing here loads
        /// it.
        /// </summary>
        private string lastRemoteId;
        public string LastRemoteId
        {
            get { return lastRemoteId; }
            set { SetProperty(() => LastRemoteId, ref lastRemoteId, value); }
        }
        #endregion        
        
        /// <summary>
        /// Saved to FlowBaseConfig.RemoteDeviceId.
        /// </summary>
        private string tRemoteDevice;
        public string TRemoteDevice {
            get { return tRemoteDevice; }
            set { SetProperty(() => TRemoteDevice, ref tRemoteDevice, value); }
        }

        /// <summary>
        /// Folder text shown in the view. After a browse it holds the JavaScript-escaped path,
        /// while the raw path is kept in path.
        /// </summary>
        private string autoSaveFolder;
        public string AutoSaveFolder
        {
            get { return autoSaveFolder; }
            set { SetProperty(() => AutoSaveFolder, ref autoSaveFolder, value); }
        }

        private Boolean showHelp;
        public Boolean ShowHelp
        {
            get { return showHelp; }
            set { SetProperty(() => ShowHelp, ref showHelp, value); }
        }


        /// <summary>
        /// Stored as SortMobiReportsBySurname. The panel-open handler writes the backing field
        /// directly, so that reload raises no change notification for it.
        /// </summary>
        private int radioSelectedOptionValue;
        public int RadioSelectedOptionValue
        {
            get { return radioSelectedOptionValue; }
            set { SetProperty(() => RadioSelectedOptionValue, ref radioSelectedOptionValue, value); }
        }


        private Boolean hideStudent;
        public Boolean HideStudentid
        {
            get { return hideStudent; }
            set { SetProperty(() => HideStudentid, ref hideStudent, value); }
        }

        private Boolean minimizeUI;
        public Boolean MinimizeUI
        {
            get { return minimizeUI; }
            set { SetProperty(() => MinimizeUI, ref minimizeUI, value); }
        }

        private Boolean disableOfficeWarnings;
        public Boolean DisableOfficeWarnings
        {
            get { return disableOfficeWarnings; }
            set { SetProperty(() => DisableOfficeWarnings, ref disableOfficeWarnings, value); }
        }

        private Boolean showResultsOnFinish;
        public Boolean ShowResultsOnFinish
        {
            get { return showResultsOnFinish; }
            set { SetProperty(() => ShowResultsOnFinish, ref showResultsOnFinish, value); }
        }

        private Boolean enableLargeCPS;
        public Boolean EnableLargeCPS
        {
            get { return enableLargeCPS; }
            set { SetProperty(() => EnableLargeCPS, ref enableLargeCPS, value); }
        }

        private Boolean autoSaveEnabled;
        public Boolean AutoSaveEnabled {
            get { return autoSaveEnabled; }
            set { SetProperty(() => AutoSaveEnabled, ref autoSaveEnabled, value); }
        }

        private Boolean enableLargeHallCpsSupport;
        public Boolean EnableLargeHallCpsSupport
        {
            get { return enableLargeHallCpsSupport; }
            set
            {
                SetProperty(() => EnableLargeHallCpsSupport, ref enableLargeHallCpsSupport, value);
            }
        }

        private Boolean remoteDeviceEnabledByUser;
        public Boolean RemoteDeviceEnabledByUser
        {
            get { return remoteDeviceEnabledByUser; }
            set { SetProperty(() => RemoteDeviceEnabledByUser, ref remoteDeviceEnabledByUser, value); }
        }

        private string thideStudentid;
        public string tHideStudentid
        {
            get { return thideStudentid; }
            set { SetProperty(() => tHideStudentid, ref thideStudentid, value); }
        }

        private string tshowResultsOnFinish;
        public string tShowResultsOnFinish
        {
            get { return tshowResultsOnFinish; }
            set { SetProperty(() => tShowResultsOnFinish, ref tshowResultsOnFinish, value); }
        }

        private string tdisableOfficeWarnings;
        public string tDisableOfficeWarnings
        {
            get { return tdisableOfficeWarnings; }
            set { SetProperty(() => tDisableOfficeWarnings, ref tdisableOfficeWarnings, value); }
        }

        private string tminimizeUI;
        public string tMinimizeUI
        {
            get { return tminimizeUI; }
            set { SetProperty(() => tMinimizeUI, ref tminimizeUI, value); }
        }

        private string tshowHelp;
        public string tShowHelp
        {
            get { return tshowHelp; }
            set { SetProperty(() => tShowHelp, ref tshowHelp, value); }
        }

        /// <summary>
        /// Turning notifications off also turns vPad notifications off. Turning them back on does
        /// not restore the vPad flag, so after off-then-on it stays false.
        /// </summary>
        private Boolean _showNotifications;
        public Boolean ShowNotifications
        {
            get { return _showNotifications; }
            set {
                SetProperty(() => ShowNotifications, ref _showNotifications, value);
                if (!ShowNotifications)
                {
                    ShowVpadNotifications = false;
                }
            }
        }

        private string _showNotificationsText;
        public string ShowNotificationsText
        {
            get { return _showNotificationsText; }
            set { SetProperty(() => ShowNotificationsText, ref _showNotificationsText, value); }
        }


        private Boolean _showVpadNotifications;
        public Boolean ShowVpadNotifications
        {
            get { return _showVpadNotifications; }
            set { SetProperty(() => ShowVpadNotifications, ref _showVpadNotifications, value); }
        }

        private string _showVpadNotificationsText;
        public string ShowVpadNotificationsText
        {
            get { return _showVpadNotificationsText; }
            set { SetProperty(() => ShowVpadNotificationsText, ref _showVpadNotificationsText, value); }
        }

        private string tautoSaveEnabled;
        public string tAutoSaveEnabled
        {
            get { return tautoSaveEnabled; }
            set { SetProperty(() => tAutoSaveEnabled, ref tautoSaveEnabled, value); }
        }

        private string tstudentId;
        public string tStudentId
        {
            get { return tstudentId; }
            set { SetProperty(() => tStudentId, ref tstudentId, value); }
        }

        private string tstudentSurname;
        public string tStudentSurname
        {
            get { return tstudentSurname; }
            set { SetProperty(() => tStudentSurname, ref tstudentSurname, value); }
        }

        private string torderReports;
        public string tOrderReports
        {
            get { return torderReports; }
            set { SetProperty(() => tOrderReports, ref torderReports, value); }
        }

        private string tsSave;
        public string tSave
        {
            get { return tsSave; }
            set { SetProperty(() => tSave, ref tsSave, value); }
        }

        private string tautoSaveFolder;
        public string tAutoSaveFolder
        {
            get { return tautoSaveFolder; }
            set { SetProperty(() => tAutoSaveFolder, ref tautoSaveFolder, value); }
        }

        private string topenExplorerPath;
        public string tOpenExplorerPath
        {
            get { return topenExplorerPath; }
            set { SetProperty(() => tOpenExplorerPath, ref topenExplorerPath, value); }
        }


        /// <summary>
        /// Toggled by Restore and sent with the Redimension event.
        /// </summary>
        private Boolean _Maximize;
        public Boolean Maximize
        {
            get { return _Maximize; }
            set
            {
                SetProperty(() => Maximize, ref _Maximize, value);                
            }
        }

        /// <summary>
        /// Toggled by SetPin and sent with the Pin event.
        /// </summary>
        private Boolean _PinEnable;
        public Boolean PinEnable
        {
            get { return _PinEnable; }
            set {
                SetProperty(() => PinEnable, ref _PinEnable, value);                
            }
        }
      

        /// <summary>
        /// Key-to-index pairs for the vPad icons, taken from EnumerationUtils.VpadSettingsImages
        /// when the object is built.
        /// </summary>
        private IEnumerable<KeyValuePair<string, int>> _availableIcons = EnumerationUtils.VpadSettingsImages;
        public IEnumerable<KeyValuePair<string, int>> SettingsVpadImages
        {
            get
            {
                foreach (KeyValuePair<string, int> possibleOption in _availableIcons)
                {
                    yield return possibleOption;
                }
            }
        }

        /// <summary>
        /// The setter looks up the numeric index before storing the key, so cIcon always follows
        /// the chosen key. The key must be present in VpadSettingsImages.
        /// </summary>
        private string _SelectedIcon;
        public string SelectedIcon
        {
            get { return _SelectedIcon; }
            set
            {
                cIcon = EnumerationUtils.VpadSettingsImages[value];
                SetProperty(() => SelectedIcon, ref _SelectedIcon, value);
            }
        }


        private string _SelectIconText;
        public string SelectIconText
        {
            get { return _SelectIconText; }
            set { SetProperty(() => SelectIconText, ref _SelectIconText, value); }
        }

        private int _Value;
        public int Value
        {
            get { return _Value; }
            set { SetProperty(() => Value, ref _Value, value); }
        }

        private string _currentIcon;
        public string CurrentIcon
        {
            get { return _currentIcon; }
            set { SetProperty(() => CurrentIcon, ref _currentIcon, value); }
        }

        private bool show;
        public bool Show
        {
            get { return this.show; }
            set { SetProperty(() => Show, ref this.show, value); }
        }

        /// <summary>
        /// Disabled is always the inverse of this flag. Switching it off wipes Password, so after
        /// switching it back on the password has to be typed again.
        /// </summary>
        private bool usepass;
        public bool UsePassword
        {
            get { return this.usepass; }
            set
            {
                SetProperty(() => UsePassword, ref this.usepass, value);
                Disabled = !UsePassword;
                if (!UsePassword)
                {
                    Password = string.Empty;
                }
            }
        }

        private String pass;
        public String Password
        {
            get { return this.pass; }
            set { SetProperty(() => Password, ref this.pass, value); }
        }

        /// <summary>
        /// vPad picture-quality value. The setter rebuilds CadImageQuality so the recommendation
        /// follows every change.
        /// </summary>
        private int sizepic;
        public int myValues
        {
            get { return this.sizepic; }
            set
            {
                SetProperty(() => myValues, ref this.sizepic, value);
                UpdateRecommendedSizeLabel();
            }
        }

        private bool announce;
        public bool Announce
        {
            get { return this.announce; }
            set { SetProperty(() => Announce, ref this.announce, value); }
        }

        private String nomSession;
        public String NomSession
        {
            get { return this.nomSession; }
            set { SetProperty(() => NomSession, ref this.nomSession, value); }
        }


        private bool quality;
        public bool Quality
        {
            get { return this.quality; }
            set { SetProperty(() => Quality, ref this.quality, value); }
        }

        /// <summary>
        /// Numeric icon index, saved as Vpad_IconIndex. It is set through the SelectedIcon setter
        /// and SetTagImage.
        /// </summary>
        private int ficon;
        public int cIcon
        {
            get { return this.ficon; }
            set { SetProperty(() => cIcon, ref this.ficon, value); }
        }

        /// <summary>
        /// Text built by UpdateRecommendedSizeLabel from two resource strings.
        /// </summary>
        private String cadImageQuality;
        public String CadImageQuality
        {
            get { return cadImageQuality; }
            set { SetProperty(() => CadImageQuality, ref cadImageQuality, value); }
        }

        private string _AnnounceText;
        public string AnnounceText
        {
            get { return _AnnounceText; }
            set { SetProperty(() => AnnounceText, ref _AnnounceText, value); }
        }

        private string _NomSessionText;
        public string NomSessionText
        {
            get { return _NomSessionText; }
            set { SetProperty(() => NomSessionText, ref _NomSessionText, value); }
        }

        private string _UsePasswordText;
        public string UsePasswordText
        {
            get { return _UsePasswordText; }
            set { SetProperty(() => UsePasswordText, ref _UsePasswordText, value); }
        }

        private string _ShowText;
        public string ShowText
        {
            get { return _ShowText; }
            set { SetProperty(() => ShowText, ref _ShowText, value); }
        }

        private string _OptionsText;
        public string OptionsText
        {
            get { return _OptionsText; }
            set { SetProperty(() => OptionsText, ref _OptionsText, value); }
        }

        private string _TamQuestText;
        public string TamQuestText
        {
            get { return _TamQuestText; }
            set { SetProperty(() => TamQuestText, ref _TamQuestText, value); }
        }

        private string _PequeText;
        public string PequeText
        {
            get { return _PequeText; }
            set { SetProperty(() => PequeText, ref _PequeText, value); }
        }

        private string _GrandeText;
        public string GrandeText
        {
            get { return _GrandeText; }
            set { SetProperty(() => GrandeText, ref _GrandeText, value); }
        }

        private string _UseImagesText;
        public string UseImagesText
        {
            get { return _UseImagesText; }
            set { SetProperty(() => UseImagesText, ref _UseImagesText, value); }
        }

        private string _IconText;
        public string IconText
        {
            get { return _IconText; }
            set { SetProperty(() => IconText, ref _IconText, value); }
        }

        private string _QuestionText;
        public string QuestionText
        {
            get { return _QuestionText; }
            set { SetProperty(() => QuestionText, ref _QuestionText, value); }
        }

        private string _InfoText;
        public string InfoText
        {
            get { return _InfoText; }
            set { SetProperty(() => InfoText, ref _InfoText, value); }
        }

        private string _InfoText1;
        public string InfoText1
        {
            get { return _InfoText1; }
            set { SetProperty(() => InfoText1, ref _InfoText1, value); }
        }

        private string _InfoText2;
        public string InfoText2
        {
            get { return _InfoText2; }
            set { SetProperty(() => InfoText2, ref _InfoText2, value); }
        }

        private string _InfoText3;
        public string InfoText3
        {
            get { return _InfoText3; }
            set { SetProperty(() => InfoText3, ref _InfoText3, value); }
        }

        private string _InfoText4;
        public string InfoText4
        {
            get { return _InfoText4; }
            set { SetProperty(() => InfoText4, ref _InfoText4, value); }
        }

        private string _SaveText;
        public string SaveText
        {
            get { return _SaveText; }
            set { SetProperty(() => SaveText, ref _SaveText, value); }
        }
      
        private string _lSettingsTitle;
        public string lSettingsTitle
        {
            get { return _lSettingsTitle; }
            set { SetProperty(() => lSettingsTitle, ref _lSettingsTitle, value); }
        }

        private string _lSettingsVpadTitle;
        public string lSettingsVpadTitle
        {
            get { return _lSettingsVpadTitle; }
            set { SetProperty(() => lSettingsVpadTitle, ref _lSettingsVpadTitle, value); }
        }
        
        private string _tCaptabilitys;
        public string tCaptabilitys
        {
            get { return _tCaptabilitys; }
            set { SetProperty(() => tCaptabilitys, ref _tCaptabilitys, value); }
        }

        /// <summary>
        /// Set only by the UsePassword setter, as its inverse.
        /// </summary>
        private bool _Disabled;
        public bool Disabled
        {
            get { return this._Disabled; }
            set { SetProperty(() => Disabled, ref this._Disabled, value); }
        }

        /// <summary>
        /// Time in the edited unit. DoSaveOptionsWork clamps it to 1 through 10, and UpTimeAssisted
        /// and DownTimeAssisted step it.
        /// </summary>
        private int _AssistedRegisterValues;
        public int AssistedRegisterValues
        {
            get { return this._AssistedRegisterValues; }
            set { SetProperty(() => AssistedRegisterValues, ref this._AssistedRegisterValues, value); }
        }

        private string _tAssistedRegisterValues;
        public string tAssistedRegisterValues
        {
            get { return _tAssistedRegisterValues; }
            set { SetProperty(() => tAssistedRegisterValues, ref _tAssistedRegisterValues, value); }
        }

        /// <summary>
        /// Device label picked by DevicesCapabilitiesSelected.
        /// </summary>
        private string _SelectedDevice;
        public string SelectedDevice
        {
            get { return _SelectedDevice; }
            set { SetProperty(() => SelectedDevice, ref _SelectedDevice, value); }
        }

        private string _LabelHelpVpad;
        public string LabelHelpVpad
        {
            get { return _LabelHelpVpad; }
            set { SetProperty(() => LabelHelpVpad, ref _LabelHelpVpad, value); }
        }

        private string _LabelHelpPulse;
        public string LabelHelpPulse
        {
            get { return _LabelHelpPulse; }
            set { SetProperty(() => LabelHelpPulse, ref _LabelHelpPulse, value); }
        }

        private string _LabelHelpPing;
        public string LabelHelpPing
        {
            get { return _LabelHelpPing; }
            set { SetProperty(() => LabelHelpPing, ref _LabelHelpPing, value); }
        }


        /// <summary>
        /// Sets the same SessionController flag that OpenExplorerPath raises before its dialog and
        /// that the browse callback clears.
        /// </summary>
        public void SetModalMode(bool IsModelMode)
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = IsModelMode;
        }

        #region loading popup
        /// <summary>
        /// Puts the popup in LOADING mode with empty header and content. DoSaveOptionsWork calls it
        /// from its worker thread.
        /// </summary>
        public void ShowLoading()
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
            PopUpViewModel.ContentMessage = String.Empty;
            PopUpViewModel.HeaderText = String.Empty;
            PopUpViewModel.Show = true;
            this.ShowAlert = true;
        }

        /// <summary>
        /// Hides both the popup and the ShowAlert mirror that ShowLoading raised.
        /// </summary>
        public void HideLoading()
        {
            this.PopUpViewModel.Show = false;
            this.ShowAlert = false;
        }
        #endregion

        /// <summary>
        /// Looks up the ISO code first and the name second. If newLanguage is not a key, the
        /// indexer throws, the catch swallows the error, and neither field changes. The
        /// notification is raised in every case, so a rejected choice makes the view fall back to
        /// the unchanged name.
        /// </summary>
        public void setNewLanguage(String newLanguage) {
            try {
                IsoLenguage = LocalizationUtils.availableLocales[availableLocales[newLanguage]];
                CurrentLanguage = newLanguage;
            } catch(Exception) { }
            
            //notify to the view if the currentLanguage has changed
            RaisePropertyChanged("CurrentLanguage");

        }

        /// <summary>
        /// The parameter hides the IsoLenguage field, so the assignments below only change the
        /// local copy. The method resolves a display name in three steps: code to index, index to
        /// name, then an English fallback.
        /// </summary>
        private void InitLocales(string IsoLenguage) {
            // Clearing the field directly makes sure the final IsNullOrEmpty test sees only what
            // the search below found.
            this.currentLanguage = null;
            try {
                // An empty code is replaced with the code mapped to "english (en)".
                if (String.IsNullOrEmpty(IsoLenguage)) {  
                    IsoLenguage = LocalizationUtils.availableLocales[availableLocales["english (en)"]];
                }
            } catch (System.Exception) {
                //has to be english by default
                IsoLenguage = LocalizationUtils.availableLocales[availableLocales["english (en)"]];
            } finally {
                //find the lenguage
                int locale=-1;
                // A linear search over index-to-code pairs. The first entry whose code equals
                // IsoLenguage gives the index.
                foreach (KeyValuePair<int, string> locales in LocalizationUtils.availableLocales) {
                    if (locales.Value.CompareTo(IsoLenguage)==0) {
                            locale = locales.Key; break;
                    }
                }
                // An unmatched code, such as one absent from the map, falls back to index 2.
                if (locale < 0) { locale = 2; }
                // A reverse search: the first display name mapped to that index becomes
                // CurrentLanguage.
                foreach (KeyValuePair<string, int> availables in availableLocales) {
                    if (availables.Value == locale) {
                        CurrentLanguage = availables.Key; break;
                    }
                }
                // Final fallback for when no display name maps to the index.
                if (String.IsNullOrEmpty(CurrentLanguage)) { CurrentLanguage = "english (en)"; } 
            }
        }

        /// <summary>
        /// Must run with currentLanguage set to a key of availableLocales, because the lookups here
        /// throw otherwise, and they throw before any thread is started.
        /// </summary>
        public void saveOptions()
        {
            //First check the isolenguage and set it if needed.
            if (FlowBaseConfig.IsoLenguage != LocalizationUtils.availableLocales[availableLocales[currentLanguage]])
            {
                // Compares the chosen language's ISO code with the stored one. temp is the
                // disambiguated culture name, obtained through the name-to-index, index-to-code
                // and code-to-culture maps.
                string temp = LocalizationUtils.fromAmbiguougToDisambiguated[LocalizationUtils.availableLocales[availableLocales[currentLanguage]]];
                //Change the culture and UI-culture.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(temp);
                // Both cultures of the calling thread switch to the new culture. new CultureInfo
                // throws if temp is not a recognised culture name.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(temp);
                string iso;
                try {
                    // Maps the culture name back to its ambiguous code, using "en" when the map
                    // has no entry for it.
                    iso = LocalizationUtils.fromDisambiguatedToAmbiguous[temp];
                } catch (Exception) {
                    iso = "en";
                }
                // The stored value is the ambiguous code, while the broadcast message carries the
                // disambiguated name.
                FlowBaseConfig.IsoLenguage = iso; //we store the ambiguous locale name as comes from the server. And disambiguated for use interally
                messageRouter.HandleMessage(new FlowUtils.messages.ChangeLanguageMessage() { lenguage=temp});
            }
            // The save runs on a new thread, so saveOptions returns before anything is written.
            // The culture is copied so that work on the new thread uses the language just chosen.
            System.Threading.Thread t=new System.Threading.Thread(this.DoSaveOptionsWork);
            t.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            t.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            t.Start();
        }

        /// <summary>
        /// Works in this order: show loading, clamp, write FlowBaseConfig, write the settings
        /// store, call Save, update UPnP status, hide loading, then ask the panel to close.
        /// </summary>
        private void DoSaveOptionsWork() {
            ShowLoading();
            // Clamps the time: 12 becomes 10, 0 and -3 become 5, and 7 stays 7.
            if(AssistedRegisterValues > 10)
            {
                AssistedRegisterValues = 10;
            }
            if (AssistedRegisterValues <= 0)
            {
                AssistedRegisterValues = 5;
            }
            FlowBaseConfig.ShowHelpOnStart = ShowHelp;
            FlowBaseConfig.SortMobiReportsBySurname = radioSelectedOptionValue;
            FlowBaseConfig.HideStudentId = HideStudentid;
            FlowBaseConfig.Auto_Minimize_Ui = MinimizeUI;
            FlowBaseConfig.Lenguage = currentLanguage;


            // Acts only when the flag changed. The Office security advice is changed only when the
            // ImportFromPPT capability is present.
            if (FlowBaseConfig.disableOfficeWarnings != DisableOfficeWarnings)
            {
                FlowBaseConfig.disableOfficeWarnings = DisableOfficeWarnings;
                if (ApplicationContainer.Instance.ResolveConcrete<IOfficeUtils>().GetOfficeCapabilities().Contains(FlowCapabilities.ImportFromPPT))
                {
                    ApplicationContainer.Instance.ResolveConcrete<IOfficeUtils>().DisableOfficeSecurityAdvise(DisableOfficeWarnings);        
                }                
            }

            FlowBaseConfig.ShowNotifications = ShowNotifications;
            FlowBaseConfig.ShowVpadNotifications = ShowVpadNotifications;
            FlowBaseConfig.RemoteDeviceId = TRemoteDevice;
            FlowBaseConfig.RemoteDeviceEnabledByUser = RemoteDeviceEnabledByUser;
            FlowBaseConfig.ShowResultsOnFinish = ShowResultsOnFinish;
            FlowBaseConfig.EnableLargeHallCpsSupport = EnableLargeHallCpsSupport;
            FlowBaseConfig.Auto_Save_Enabled = this.AutoSaveEnabled;
            // Prefers the raw path over AutoSaveFolder, which may hold the escaped display form. A
            // null path falls back to the display text.
            FlowBaseConfig.Auto_Save_Folder = path ?? this.AutoSaveFolder;
            // Converts back to the stored unit: 5 becomes 5000.
            FlowBaseConfig.AssistedRegistryAutoAdvanceTime = AssistedRegisterValues * 1000;

            // Compares as ints. Only a real change updates FlowBaseConfig and sends the
            // capabilities-restriction message.
            if ((int)FlowBaseConfig.DevicesCapabilities != DevicesCapabilities) //do nothing if the user has not changed his mind
            {
               FlowBaseConfig.DevicesCapabilities = (FlowDevicesCapabilities)DevicesCapabilities;
               messageRouter.HandleMessage(new SetCapabilitiesRestrictionsByDeviceMessage() { capabilities = FlowBaseConfig.DevicesCapabilities});
            }

            // Marks that preferences have been saved at least once.
            garviNo.Flow.Properties.Settings.Default.savedPreferences = true;
            garviNo.Flow.Properties.Settings.Default.hideStudentId = HideStudentid;
            garviNo.Flow.Properties.Settings.Default.showHelpOnStart = ShowHelp;
            garviNo.Flow.Properties.Settings.Default.mobiOrderBySurname = RadioSelectedOptionValue;
            garviNo.Flow.Properties.Settings.Default.auto_minimize_ui = MinimizeUI;
            garviNo.Flow.Properties.Settings.Default.Lenguage = currentLanguage;
            // Recomputes the ambiguous ISO code from currentLanguage through both maps.
            garviNo.Flow.Properties.Settings.Default.IsoLenguage = LocalizationUtils.availableLocales[availableLocales[currentLanguage]];
            garviNo.Flow.Properties.Settings.Default.auto_save_enabled = AutoSaveEnabled;
            garviNo.Flow.Properties.Settings.Default.disableOfficeWarnings = DisableOfficeWarnings;
            garviNo.Flow.Properties.Settings.Default.auto_save_folder = AutoSaveFolder;
            garviNo.Flow.Properties.Settings.Default.enable_large_hall_cps_support = EnableLargeHallCpsSupport;
            garviNo.Flow.Properties.Settings.Default.showResultsOnFinish = ShowResultsOnFinish;
            garviNo.Flow.Properties.Settings.Default.lastRemoteId = LastRemoteId;
            garviNo.Flow.Properties.Settings.Default.remoteDeviceEnabledByUser = RemoteDeviceEnabledByUser;
            garviNo.Flow.Properties.Settings.Default.auto_save_enabled = AutoSaveEnabled;
            garviNo.Flow.Properties.Settings.Default.auto_save_folder = path;
            garviNo.Flow.Properties.Settings.Default.ShowNotifications = ShowNotifications;
            garviNo.Flow.Properties.Settings.Default.ShowVpadNotifications = ShowVpadNotifications;
            garviNo.Flow.Properties.Settings.Default.DevicesCapabilities = DevicesCapabilities;
            garviNo.Flow.Properties.Settings.Default.AssistedRegistryAutoAdvanceTime = AssistedRegisterValues * 1000;            

            // The vPad values go to FlowBaseConfig here, and picture quality goes to DomainConfig.
            FlowBaseConfig.Vpad_SessionName = NomSession;
            FlowBaseConfig.Vpad_IconIndex = cIcon;
            FlowBaseConfig.Vpad_HighQualityEncoding = Quality;
            FlowBaseConfig.Vpad_UsePassword = UsePassword;
            FlowBaseConfig.Vpad_SessionPassword = Password;
            FlowDomain.DomainConfig.Vpad_PictureQuality = myValues;
            FlowBaseConfig.Vpad_EnableBroadcast = Announce;

            garviNo.Flow.Properties.Settings.Default.vpad_sessionName = NomSession;
            garviNo.Flow.Properties.Settings.Default.vpad_iconIndex = cIcon;
            garviNo.Flow.Properties.Settings.Default.vpad_pictureQuality = myValues;
            garviNo.Flow.Properties.Settings.Default.vpad_use_password = UsePassword;
            garviNo.Flow.Properties.Settings.Default.vpad_session_password = Password;
            garviNo.Flow.Properties.Settings.Default.vpad_highQualityEncoding = Quality;
            garviNo.Flow.Properties.Settings.Default.vpad_enableBroadcast = Announce;
 

            // Persists the settings store. The assignments above it are held only in memory until
            // this call.
            garviNo.Flow.Properties.Settings.Default.Save();    

            //update the session controller values

            
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().UpdateUPnPStatus();
            // Hides the overlay only after the UPnP status update, then sends the same Close event
            // that Close sends.
            HideLoading();
            messageRouter.HandleMessage(new EventWindowsSettingsPanelMessage() { Event = EventWindows.Close });
        }

        /// <summary>
        /// Clears the modal flag before anything else, so a cancelled dialog also releases it.
        /// </summary>
        private void BrowseForSpecialFileResponse(BrowseForFileResponseObj msg)
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = false;

            if (msg.ClosedOrCancelled)
                return;

            // Escapes the path for a JavaScript string literal, so C:\Data is shown as C:\\Data.
            // path keeps the unescaped form for saving.
            AutoSaveFolder = HttpUtility.JavaScriptStringEncode(msg.FilePath);
            path = msg.FilePath;

        }

        /// <summary>
        /// Builds an all-files browse config with a localized title. It sets the modal flag before
        /// opening the folder dialog, and BrowseForSpecialFileResponse clears it when the dialog
        /// closes.
        /// </summary>
        public void OpenExplorerPath() 
         {
            FlowFileFilterType flowFTypes = new FlowFileFilterType();
             flowFTypes.filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes>();
             flowFTypes.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.allFiles);

            var config = new FlowUtils.Services.BrowseForFileConfig();
            config.FilterType = flowFTypes;
            config.Title = rm.GetString("cfrm_m_select_auto_save_folder");

            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = true;
             ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFolder(config, BrowseForSpecialFileResponse);
         }


        /// <summary>
        /// Ignores every event except OpenSettingsPanel. On open it resets to the general tab and
        /// reloads the values. It does not run InitLocales, so CurrentLanguage is the stored
        /// display name as it is.
        /// </summary>
        public void HandlerOpenSettingsPanelMessage(EventWindowsSettingsPanelMessage msg)
        {

            if(msg.Event != EventWindows.OpenSettingsPanel){
                return;
            }

            // Cleared first, then reassigned from FlowBaseConfig further down.
            this.AutoSaveFolder = String.Empty;
            this.GeneralSettingsSelected = "0";
            this.GeneralSelected = "selected";
            this.VpadSelected = String.Empty;

            // path is reloaded from the settings store, which discards any folder browsed but not
            // saved.
            this.path = garviNo.Flow.Properties.Settings.Default.auto_save_folder;
            this.ShowHelp = FlowBaseConfig.ShowHelpOnStart;
            this.MinimizeUI = FlowBaseConfig.Auto_Minimize_Ui;
            this.HideStudentid = FlowBaseConfig.HideStudentId;
            // Assigns the backing field, so no change notification is raised for this value.
            this.radioSelectedOptionValue = FlowBaseConfig.SortMobiReportsBySurname;
            this.CurrentLanguage = FlowBaseConfig.Lenguage;
            this.ShowResultsOnFinish = FlowBaseConfig.ShowResultsOnFinish;
            this.AutoSaveEnabled = FlowBaseConfig.Auto_Save_Enabled;
            this.AutoSaveFolder = FlowBaseConfig.Auto_Save_Folder;
            this.ShowNotifications = FlowBaseConfig.ShowNotifications;
            this.ShowVpadNotifications = FlowBaseConfig.ShowVpadNotifications;
            // Here the profile comes from FlowBaseConfig, cast to int.
            this.DevicesCapabilities = (int)FlowBaseConfig.DevicesCapabilities;
            this.DisableOfficeWarnings = FlowBaseConfig.disableOfficeWarnings;

            this.Announce = FlowBaseConfig.Vpad_EnableBroadcast;
            this.NomSession = FlowBaseConfig.Vpad_SessionName;
            this.UsePassword = FlowBaseConfig.Vpad_UsePassword;
            this.Password = FlowBaseConfig.Vpad_SessionPassword;
            this.cIcon = FlowBaseConfig.Vpad_IconIndex;
            this.Quality = FlowBaseConfig.Vpad_HighQualityEncoding;
            this.myValues = FlowDomain.DomainConfig.Vpad_PictureQuality;
            this.AssistedRegisterValues = FlowBaseConfig.AssistedRegistryAutoAdvanceTime / 1000;

            this.initIcons();
            this.DevicesCapabilitiesSelected(DevicesCapabilities.ToString());
            this.UpdateRecommendedSizeLabel();
        }

        /// <summary>
        /// int.Parse throws on non-numeric text. The number is stored before the switch, so a value
        /// outside 0 through 2 is kept while SelectedDevice keeps its previous label. For example,
        /// "1" selects the Pulse label.
        /// </summary>
        public void DevicesCapabilitiesSelected(String num)
        {
            DevicesCapabilities = int.Parse(num);
            switch (DevicesCapabilities) {
                case 0:
                    SelectedDevice = "vPad"; break;
                case 1:
                    SelectedDevice = "ResponseCard NXT - Pulse"; break;
                case 2:
                    SelectedDevice = "Ping - CPS IR - Response card RF"; break;
            }
        }

        /// <summary>
        /// A language change re-reads every label through ChangeStringsLocalization.
        /// </summary>
        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        /// <summary>
        /// Fills each label property from rm by its resource key, so the labels follow the current
        /// UI culture.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange=false)
        {
            this.tHideStudentid = rm.GetString("st_opt_c_hidesid");
            this.tShowResultsOnFinish = rm.GetString("st_opt_c_results_finish");
            this.tDisableOfficeWarnings = rm.GetString("st_opt_c_disable_office_warnings");
            this.tMinimizeUI = rm.GetString("st_opt_c_minimize_ui");
            this.tShowHelp = rm.GetString("st_opt_c_show_help");
            this.tAutoSaveEnabled = rm.GetString("st_opt_c_auto_save");
            this.tStudentId = rm.GetString("st_opt_order_id");
            this.tStudentSurname = rm.GetString("st_opt_order_last_name");
            this.tOrderReports = rm.GetString("st_opt_order_by");
            this.tSave = rm.GetString("st_opt_b_save");
            this.tAutoSaveFolder = rm.GetString("st_opt_l_auto_save_folder");
            this.tOpenExplorerPath = rm.GetString("st_opt_b_browse");
            this.TextLanguage = rm.GetString("st_opt_choose_lenguage");
            this.ShowNotificationsText = rm.GetString("st_opt_norifications");
            this.ShowVpadNotificationsText = rm.GetString("st_opt_vpad_norifications");

            this.AnnounceText = rm.GetString("st_vpad_l_annunce");
            this.NomSessionText = rm.GetString("st_vpad_l_nom_session");
            this.UsePasswordText = rm.GetString("st_vpad_l_pass");
            this.ShowText = rm.GetString("st_vpad_l_show");
            this.OptionsText = rm.GetString("st_vpad_l_quest_opt");
            this.TamQuestText = rm.GetString("st_vpad_l_quest_tam");
            this.PequeText = rm.GetString("st_vpad_l_little");
            this.GrandeText = rm.GetString("st_vpad_l_big");
            this.UseImagesText = rm.GetString("st_vpad_l_image_hd");
            this.QuestionText = rm.GetString("st_vpad_l_troubles");
            this.InfoText = rm.GetString("st_vpad_troubles");
            this.InfoText2 = rm.GetString("st_vpad_t_troubles");
            this.InfoText3 = rm.GetString("st_vpad_t_troubles_2");
            this.InfoText4 = rm.GetString("st_vpad_t_troubles_3");
            this.IconText = rm.GetString("st_vpad_l_icon");
            this.SaveText = rm.GetString("st_vpad_b_save");
            this.lTextSettings = rm.GetString("testvm_opt_general_options");
            this.lSettingsVpadTitle = rm.GetString("optvm_vpad_settings");
            this.lSettingsTitle = rm.GetString("optvm_settings");
            this.tCaptabilitys = rm.GetString("st_opt_devices_capabilities");
            this.tAssistedRegisterValues = rm.GetString("st_opt_l_assisted_registred_time");
            this.LabelHelpPing = rm.GetString("st_opt_ping_help");
            this.LabelHelpPulse =  rm.GetString("st_opt_pulse_help");
            this.LabelHelpVpad = rm.GetString("st_opt_vpad_help");
        }

        /// <summary>
        /// Sets the header's class string; the touchMode class is added only in touch mode.
        /// </summary>
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        /// <summary>
        /// Switches to the general tab and raises change notifications for all three tab
        /// properties.
        /// </summary>
        public void GeneralSettings()
        {
            this.GeneralSettingsSelected = "0";
            this.GeneralSelected = "selected";
            this.VpadSelected = String.Empty;
            RaisePropertyChanged("GeneralSelected");
            RaisePropertyChanged("VpadSelected");
            RaisePropertyChanged("GeneralSettingsSelected");
        }

        /// <summary>
        /// Switches to the vPad tab and raises change notifications for all three tab properties.
        /// </summary>
        public void VpadSettings()
        {
            this.GeneralSettingsSelected = "1";
            this.GeneralSelected = String.Empty;
            this.VpadSelected = "selected";
            RaisePropertyChanged("GeneralSelected");
            RaisePropertyChanged("VpadSelected");
            RaisePropertyChanged("GeneralSettingsSelected");
        }


        /// <summary>
        /// Asks the panel to close through the router without saving anything.
        /// </summary>
        public override void Close()
        {            
            messageRouter.HandleMessage(new EventWindowsSettingsPanelMessage() { Event = EventWindows.Close });
        }
        /// <summary>
        /// Toggles Maximize first, so the Redimension event carries the new state.
        /// </summary>
        public void Restore()
        {
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsSettingsPanelMessage() { Maximize = this.Maximize, Event = EventWindows.Redimension });
        }

        /// <summary>
        /// Toggles PinEnable first, so the Pin event carries the new state.
        /// </summary>
        public void SetPin()
        {
            PinEnable = !PinEnable;
            messageRouter.HandleMessage(new EventWindowsSettingsPanelMessage() { Pin = this.PinEnable, Event = EventWindows.Pin });
        }

        /// <summary>
        /// The four ranges are disjoint and cover every int, so exactly one label is chosen: 1
        /// picks recommended1, 3 picks recommended2, 6 picks recommended3, and 9 picks
        /// recommended4.
        /// </summary>
        public void UpdateRecommendedSizeLabel()
        {
            
            if (myValues < 2)
            {
                CadImageQuality =  rm.GetString("st_vpad_l_recommended") + " " + rm.GetString("st_vpad_l_recommended1") ;
            }
            if (myValues >= 2 && myValues < 5)
            {
                CadImageQuality = rm.GetString("st_vpad_l_recommended") + " " + rm.GetString("st_vpad_l_recommended2");
            }
            if (myValues >= 5 && myValues < 8)
            {
                CadImageQuality = rm.GetString("st_vpad_l_recommended") + " " + rm.GetString("st_vpad_l_recommended3");
            }
            if (myValues >= 8)
            {
                CadImageQuality = rm.GetString("st_vpad_l_recommended") + " " + rm.GetString("st_vpad_l_recommended4");
            }

            RaisePropertyChanged("CadImageQuality");

        }

        /// <summary>
        /// The key must be present in VpadSettingsImages. The SelectedIcon setter repeats the same
        /// lookup for cIcon.
        /// </summary>
        public void SetTagImage(string key)
        {
            this.cIcon = EnumerationUtils.VpadSettingsImages[key];
            this.SelectedIcon = key;
            RaisePropertyChanged("SelectedIcon");
        }

        /// <summary>
        /// Reverse lookup from the icon index to its key. If the lookup throws for an unknown
        /// index, the key for index 1 is used instead.
        /// </summary>
        private void initIcons()
        {
            try
            {
                SelectedIcon = EnumerationUtils.InverseVpadSettingsImages[cIcon];
            }
            catch (Exception)
            {
                SelectedIcon = EnumerationUtils.InverseVpadSettingsImages[1];
            }
            RaisePropertyChanged("SelectedIcon");
        }

        #region Register
        
        /// <summary>
        /// Passes the current time to EnumerationUtils.addSeconds and stores the result cast to
        /// int. If parsing fails, the error is logged and 0 is used as the input.
        /// </summary>
        public void UpTimeAssisted()
        {
            int value = 0;
            try
            {
                value = int.Parse(this.AssistedRegisterValues.ToString());
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            AssistedRegisterValues = (int)EnumerationUtils.addSeconds(value);
            RaisePropertyChanged("DecimalPlacesValue");
        }

        /// <summary>
        /// Same as UpTimeAssisted, but steps the time through EnumerationUtils.takeSeconds instead.
        /// </summary>
        public void DownTimeAssisted()
        {
            int value = 0;
            try
            {
                value = int.Parse(this.AssistedRegisterValues.ToString());
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            AssistedRegisterValues = (int)EnumerationUtils.takeSeconds(value);
            RaisePropertyChanged("DecimalPlacesValue");
        }
    
        #endregion
    }
}
