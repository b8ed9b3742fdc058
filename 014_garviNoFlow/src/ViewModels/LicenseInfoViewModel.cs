/*
 * Shows the current license on a screen and runs a popup that sets where the license comes from.
 * The constructor registers CurrentLicenseChangedMessageHandler on the message router. That
 * handler calls UpdateVMValues, which copies the license manager's current license and the saved
 * license settings from FlowBaseConfig into bound properties. In the popup the user either pastes
 * a license for this host (source "0") or gives a license server URL and type (source "1").
 * ClickPopupSave then sends the choice to SaveHostLicense or SaveServerLicense. Each of these
 * saves the settings, asks for the license again and refreshes the view. PopUpViewModel and
 * ShowAlert are shared by the loading mask, the error popup and HidePopup.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Text;
using Cryptography;
using System.Resources;
using Spinnaker.Core;
using FlowDomainDTO;
using garviNo.Flow.Messages;
using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Services;
using garviNo.Flow.Properties;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Label texts come from the rm resource strings, and language changes are applied through the
    /// overridden FlowViewModel hooks at the end of the class.
    /// </summary>
    public class LicenseInfoViewModel : FlowViewModel
    {
        #region Constructor/Destructors

        public LicenseInfoViewModel()
            : base()
        {
            // Resolved once here for UpdateVMValues and ClickRefresh; the save methods and
            // validateLicense resolve FlowLicenseManager from the container again.
            _licenseManager = ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>();

            // allow current license message handling
            FlowViewModel.messageRouter.AddHandler<CurrentLicenseChangedMessage>(CurrentLicenseChangedMessageHandler);

            // Must exist before any call to ShowLoadingMask, _showError or HidePopup, because each
            // of them writes to it without a null check.
            PopUpViewModel = new PopUpViewModel();
            // Starts as the invalid token pair; UpdateVMValues switches it to "status valid" only
            // when the current license reports IsValid.
            LicenceValidation = "status invalid";
            // Kept in step with later touch mode changes by HandleChangeToTouchMode.
            IsTouchModeHeader = FlowBaseConfig.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        #endregion Constructor/Destructors

        #region Members
        private FlowLicenseManager _licenseManager;
        private string _licenseHardwareId;
        private string _licensedTo;
        private string _hostName;
        /// <summary>
        /// Raw expiry date; it is exposed only as the formatted Expires getter, so every write must
        /// be followed by RaisePropertyChanged("Expires").
        /// </summary>
        private DateTime _expires;
        /// <summary>
        /// The three limit fields are strings because UpdateVMValues stores either the number or
        /// the localized "unlimited" label.
        /// </summary>
        private string _maxParticipants;
        private string _maxHomeworkDw;
        private string _maxvPads;
        private bool _allowConstructed;
        private LicenseType _licenseType;
        private string _licenseTypeStr;
        private LicenseStatus _licenseStatus;
        private string _licenseStatusStr;
        /// <summary>
        /// 0 means a license pasted for this host and 1 means a license server, matching the cases
        /// of ClickPopupSave.
        /// </summary>
        private int _licenseSourceType;
        private string _LicenceValidation;
        /// <summary>
        /// Starts empty, so ValidLicenseContent is true before any license text has been validated.
        /// </summary>
        private string _licenseValidationMessage = string.Empty;
        private PopUpViewModel _popUpViewModel;
        private bool _showAlert;
        private string _hardwareId;
        private bool _showHostPopup;
        private string _licenseContent;
        private string _serverUrl;
        private string _selectedServerType;
        /// <summary>
        /// Plain public field with no change notification; validateURL and UpdateVMValues write it,
        /// and SaveServerLicense reads it as its URL gate.
        /// </summary>
        public bool ValidUrl;

        #endregion Members

        #region String Properties

        private string _textLicenseInfoTitle;
        private string _textLicensedTo;
        private string _textHardwareId;
        private string _textHostName;
        private string _textMaxParticipants;
        private string _textLicenseType;
        private string _textExpires;
        private string _textLicenseThisHost;
        private string _textRefresh;
        private string _textAllowConstructed;
        private string _textMaxvPads;
        private string _textMaxHomewDown;
        private string _textLicenseSourceHost;
        private string _textLicenseSourceServer;
        private string _textPasteLicense;
        private string _textServerType;
        private string _textServerUrl;
        private string _textSave;
        private string _textClose;
        private string _textTitle;
        /// <summary>
        /// Maps display names to the integer codes that are cast to Services.ServerType and stored
        /// in FlowBaseConfig.LicenseServerType; any entry added here needs its mirror in
        /// InversePossibleServerTypes.
        /// </summary>
        public static Dictionary<String, int> PossibleServerTypes = new Dictionary<string, int>()
        {
            {"Moodle", 1},
            {"Blackboard", 2},
        };

        /// <summary>
        /// Turns a stored server type code back into its display name in UpdateVMValues; a stored
        /// positive code with no entry here makes that lookup throw KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, String> InversePossibleServerTypes = new Dictionary<int, string>()
        {
            { 1, "Moodle"},
            { 2, "Blackboard"},
        };
        #endregion String Properties

        #region Properties

        public string LicenseHardwareId
        {
            get
            {
                return _licenseHardwareId;
            }
            set
            {
                SetProperty("LicenseHardwareId", ref this._licenseHardwareId, value);
            }
        }

        public string LicensedTo
        {
            get
            {
                return _licensedTo;
            }
            set
            {
                SetProperty("LicensedTo", ref this._licensedTo, value);
            }
        }
        
        public string HostName
        {
            get
            {
                return _hostName;
            }
            set
            {
                SetProperty("HostName", ref this._hostName, value);
            }
        }

        public string Expires
        {
            get
            {
                // An expiry far in the future counts as no expiry: 60 years ahead gives about
                // 21900 days, which is at least 18250, so dashes are shown. A past date gives
                // negative days and shows the date itself.
                if ((_expires - DateTime.Now).TotalDays >= 18250)
                {
                    return "------";
                }
                return _expires.ToShortDateString();
            }
        }
        public string MaxParticipants
        {
            get
            {
                return _maxParticipants;
            }
            set
            {
                SetProperty("MaxParticipants", ref this._maxParticipants, value);
            }
        }

        public string MaxHomeworkDw
        {
            get
            {
                return _maxHomeworkDw;
            }
            set
            {
                SetProperty("MaxHomeworkDw", ref this._maxHomeworkDw, value);
            }
        }

        public string MaxvPads
        {
            get
            {
                return _maxvPads;
            }
            set
            {
                SetProperty("MaxvPads", ref this._maxvPads, value);
            }
        }

        public string AllowConstructed
        {
            get
            {
                // Reads the resource strings on every get, so raising AllowConstructed after a
                // language change is enough to show the new yes/no text.
                return _allowConstructed ? rm.GetString("license_info_label_yes") : rm.GetString("license_info_label_no");
            }
        }

        public string LicenseTypeStr
        {
            get
            {
                return _licenseTypeStr;
            }
            set
            {
                SetProperty("LicenseType", ref this._licenseTypeStr, value);
            }
        }

        public string LicenseStatusStr
        {
            get
            {
                return _licenseStatusStr;
            }
            set
            {
                SetProperty("LicenseStatusStr", ref this._licenseStatusStr, value);
            }
        }

        public string LicenseSourceType
        {
            get
            {
                return _licenseSourceType.ToString();
            }
            set
            {
                // int.Parse throws FormatException on text that is not a number; the code here
                // passes only "0" or "1".
                SetProperty("LicenseSourceType", ref this._licenseSourceType, int.Parse(value));
            }
        }

        public string LicenceValidation
        {
            get
            {
                return _LicenceValidation;
            }
            set
            {
                SetProperty("LicenceValidation", ref this._LicenceValidation, value);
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
                SetProperty("PopUpViewModel", ref this._popUpViewModel, value);
            }
        }
      
        public bool ShowAlert
        {
            get { return _showAlert; }
            set
            {
                SetProperty("ShowAlert", ref _showAlert, value);
            }
        }
        public string HardwareId
        {
            get { return _hardwareId; }
            set
            {
                SetProperty("HardwareId", ref _hardwareId, value);
            }
        }
        public bool ShowHostPopup
        {
            get { return _showHostPopup; }
            set
            {
                SetProperty("ShowHostPopup", ref _showHostPopup, value);
            }
        }
        public string LicenseContent
        {
            get { return _licenseContent; }
            set
            {
                // The value has to be stored first, because validateLicense reads LicenseContent
                // back, trims it and calls Trim, so a null value cannot be set here.
                SetProperty("LicenseContent", ref _licenseContent, value);
                // The mask is shown and hidden again inside this same synchronous setter, around
                // the license check.
                ShowLoadingMask();
                if (!validateLicense())
                {
                    // A failed check leaves the text stored but sets the error message, which
                    // makes ValidLicenseContent false.
                    LicenseValidationMessage = rm.GetString("license_info_popup_error_host_license");
                } else
                {
                    LicenseValidationMessage = string.Empty;
                }
                HidePopup();
                // Raised by hand, together with the derived ValidLicenseContent, so both update
                // whether or not SetProperty saw a change in the message.
                RaisePropertyChanged("LicenseValidationMessage");
                RaisePropertyChanged("ValidLicenseContent");
            }
        }

        public bool ValidLicenseContent
        {
            get
            {
                // True when the message is empty or whitespace: at start, after a successful check
                // in LicenseContent, and after UpdateVMValues clears it.
                return string.IsNullOrWhiteSpace(LicenseValidationMessage);
            }
        }
        public string LicenseValidationMessage
        {
            get { return _licenseValidationMessage; }
            set
            {
                SetProperty("LicenseValidationMessage", ref _licenseValidationMessage, value);
            }
        }
        public string ServerUrl
        {
            get { return _serverUrl; }
            set
            {
                // Validation runs before the value is stored. On a bad URL validateURL sets
                // ValidUrl false and throws ArgumentException with the localized message, so
                // _serverUrl keeps its old value.
                validateURL(value);
                SetProperty("ServerUrl", ref _serverUrl, value);
            }
        }
        public string SelectedServerType
        {
            get { return _selectedServerType; }
            set
            {
                SetProperty("SelectedServerType", ref _selectedServerType, value);
            }
        }
        public IEnumerable<KeyValuePair<String, int>> ServerTypes
        {
            get
            {
                lock (ServerTypes)
                {
                    // Yields the static dictionary's pairs, with the display name as Key and the
                    // numeric code as Value.
                    foreach (var serverType in PossibleServerTypes)
                    {
                        yield return serverType;
                    }
                }
            }
        }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Update the VM's values to account for a new license
        /// </summary>
        public void UpdateVMValues()
        {
            // Clears any earlier paste error first, so the refreshed view starts with
            // ValidLicenseContent true.
            LicenseValidationMessage = string.Empty;
            RaisePropertyChanged("LicenseValidationMessage");
            RaisePropertyChanged("ValidLicenseContent");
            // Every displayed field below comes from this one license snapshot.
            LicenseInfo _currentLicense = _licenseManager.GetCurrentLicense();
            LicenceValidation = _currentLicense.IsValid ? "status valid" : "status invalid";
            RaisePropertyChanged("LicenceValidation");

            // update the simple info
            LicenseHardwareId = _currentLicense.LicenseHardwareId;
            LicensedTo = _currentLicense.LicensedTo;
            HostName = _currentLicense.HostName;
            // Written to the field because Expires has no setter, hence the manual change
            // notification.
            _expires = _currentLicense.ExpirationDate;
            RaisePropertyChanged("Expires");
            int max=_currentLicense.MaxParticipants;
            // More than 900 is shown as unlimited. For example, 1000 gives the localized
            // "unlimited" label, while 900 gives "900". The same rule is used for homework
            // downloads and vPads below.
            MaxParticipants = max > 900 ? rm.GetString("license_info_label_unlimited") : max.ToString();

            // _licenseType must be set before _updateLicenseStatusString runs, because a Valid
            // status is worded differently for Trial licenses.
            _licenseType = _currentLicense.LicenseType;
            _updateLicenseTypeString();

            _licenseStatus = _currentLicense.Status;
            _updateLicenseStatusString();

            // update the binary info
            int hw = _currentLicense.MaxHomeworkDownloads;
            MaxHomeworkDw = hw > 900 ? rm.GetString("license_info_label_unlimited") : hw.ToString();
            int vpads = _currentLicense.MaxVpads;
            MaxvPads = vpads > 900 ? rm.GetString("license_info_label_unlimited") : vpads.ToString();
            _allowConstructed = _currentLicense.EnableConstructedQuestionType;
            RaisePropertyChanged("AllowConstructed");

            HardwareId = FlowBaseConfig.HostHardwareId;
            string licenseContent = _licenseManager.GetHostEncodedLicense();
            // Written to the field, not the property, so the LicenseContent setter's validation
            // and popup toggling do not run; a null from the manager becomes "". The change is
            // raised at the end.
            _licenseContent = licenseContent ?? "";
            LicenseSourceType = FlowBaseConfig.UseLicenseServer ? "1" : "0";
            // A stored type of 0 or less falls back to code 1. For example, LicenseServerType 0
            // selects "Moodle", and 2 selects "Blackboard".
            SelectedServerType = InversePossibleServerTypes[FlowBaseConfig.LicenseServerType > 0 ? FlowBaseConfig.LicenseServerType : 1];
            // Written to the field so the ServerUrl setter's throwing validation is bypassed; the
            // URL is checked just below instead.
            _serverUrl =  FlowBaseConfig.LicenseServerUrl ?? "";

            // validateURL throws on a bad URL, so the catch turns that into ValidUrl false instead
            // of letting the refresh fail.
            try
            {
                validateURL(_serverUrl);
                ValidUrl = true;
            }
            catch (Exception)
            {
                ValidUrl = false;
            }

            RaisePropertyChanged("LicenseContent");
            RaisePropertyChanged("ServerUrl");

        }
        #endregion Public Methods
        /// <summary>
        /// Sets ValidUrl from the regex check and throws ArgumentException with the localized
        /// invalid-URL text when it fails. Callers either catch it, as UpdateVMValues does, or let
        /// it reach the caller of the ServerUrl setter.
        /// </summary>
        private void validateURL(string value)
        {
            if (URLUtils.IsValidURLUsingRegEx(value))
                ValidUrl = true; 
            else
            {
                ValidUrl = false;
                throw new ArgumentException(rm.GetString("license_info_popup_error_invalid_url"));
            }
        }
        public void ClickLicenseThisHost()
        {
            // Only opens the popup; its fields hold whatever the last UpdateVMValues loaded.
            ShowHostPopup = true;
        }

        public void ClickRefresh()
        {
            // Fields on the screen change only when UpdateVMValues runs, for example through
            // CurrentLicenseChangedMessageHandler.
            _licenseManager.RequestLicense();
        }

        public void ChangeLicenseSourceType(String value)
        {
            // value must not be null. Any value other than "0" selects the license server, so "2"
            // or "" both give "1".
            if (value.CompareTo("0") == 0)
            {
                LicenseSourceType = "0";

            }
            else
            {
                LicenseSourceType = "1";
            }
        }

        public void SetServerType(String key)
        {
            // key is later used to index PossibleServerTypes in SaveServerLicense, where an
            // unknown key throws KeyNotFoundException.
            SelectedServerType = key;
        }

        public void ClickPopupSave()
        {
            // Any other source value does nothing and shows no mask. Each save branch ends either
            // in HidePopup or in _showError, which swaps the loading mask for a message popup.
            switch (LicenseSourceType)
            {
                case "0":
                    ShowLoadingMask();
                    SaveHostLicense();
                    break;
                case "1":
                    ShowLoadingMask();
                    SaveServerLicense();
                    break;
            }
        }

        public void ClickPopupCancel()
        {
            ShowHostPopup = false;
        }

        public void SaveHostLicense()
        {
            // Blank content is accepted without a check and passed on to the manager as it is.
            // Otherwise validateLicense also trims the stored text, so the trimmed license is what
            // gets saved.
            if (string.IsNullOrWhiteSpace(LicenseContent) || validateLicense())
            {
                // The runtime config and the persisted user settings are both switched to host
                // mode, so the choice holds after a restart.
                FlowBaseConfig.UseLicenseServer = false;
                Settings.Default.useLicenseServer = false;
                Settings.Default.Save();

                FlowLicenseManager licenseManager = ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>();
                licenseManager.SetHostEncodedLicense(LicenseContent);
                // The license is requested only after the new encoded text is set, and the view is
                // refreshed only after the request.
                licenseManager.RequestLicense();
                UpdateVMValues();

                ShowHostPopup = false;
                HidePopup();

            }
            else
            {
                _showError(rm.GetString("license_info_popup_error_host_license"));
            }

        }

        public void SaveServerLicense()
        {
            if (ValidUrl && !string.IsNullOrWhiteSpace(SelectedServerType))
            {

                // The display name is turned into its integer code and cast to the enum; a null
                // result means the server gave no license, and nothing is persisted in that case.
                LicenseInfo ServerLicense = LicenseServerConnector.GetServerLicense(HardwareId, ServerUrl, (Services.ServerType)PossibleServerTypes[SelectedServerType]);

                if (ServerLicense != null)
                {
                    //set current license to the server license given by the connector
                    FlowBaseConfig.UseLicenseServer = true;
                    // Runtime config is updated first, and the persisted settings are then copied
                    // from it, so both hold the same URL and type code.
                    FlowBaseConfig.LicenseServerUrl = ServerUrl;
                    FlowBaseConfig.LicenseServerType = PossibleServerTypes[SelectedServerType];

                    Settings.Default.useLicenseServer = true;
                    Settings.Default.licenseServerType = FlowBaseConfig.LicenseServerType;
                    Settings.Default.licenseServerURL = FlowBaseConfig.LicenseServerUrl;
                    Settings.Default.Save();

                    FlowLicenseManager licenseManager = ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>();
                    licenseManager.RequestLicense();
                    UpdateVMValues();

                    ShowHostPopup = false;
                    HidePopup();
                }
                else
                {
                    _showError(rm.GetString("license_info_popup_error_server_license"));
                }
            }
            else
            {
                // Reached both for an invalid URL and for a missing server type; both show the
                // invalid-URL message.
                _showError(rm.GetString("license_info_popup_error_invalid_url"));
            }

        }

        /// <summary>
        /// Validate a license returns true if the license is valid for this host
        /// </summary>
        /// <returns>isvalid</returns>
        private bool validateLicense()
        {
            // Trims the backing field in place without a change notification, so what is stored
            // can differ from the bound text.
            _licenseContent = LicenseContent.Trim();
            // Checks against HardwareId, which UpdateVMValues fills from
            // FlowBaseConfig.HostHardwareId; it stays null until the first refresh.
            bool res = ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().CheckLicense(HardwareId, LicenseContent);
            return res;


        }

        /// <summary>
        /// ShowAlert is kept paired with PopUpViewModel.Show; HidePopup clears both.
        /// </summary>
        public void ShowLoadingMask()
        {
            PopUpViewModel.Show = true;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
            PopUpViewModel.HeaderText = rm.GetString("license_info_popup_error_title");
            ShowAlert = true;
        }

        private void _showError(string message)
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            // The accept button of the error popup only hides the popup; it changes no license
            // state.
            PopUpViewModel.ClickAcceptButtonCallback = HandleErrorCallback;
            PopUpViewModel.HeaderText = rm.GetString("license_info_popup_error_title");
            PopUpViewModel.ContentMessage = message;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }
        public void HandleErrorCallback()
        {
            HidePopup();

        }
        /// <summary>
        /// Used both to close error popups and to remove the loading mask after a successful save.
        /// </summary>
        public void HidePopup()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;

        }

        #region events handler

        /// <summary>
        /// Registered in the constructor, so every current-license change repopulates all displayed
        /// values.
        /// </summary>
        public void CurrentLicenseChangedMessageHandler(CurrentLicenseChangedMessage msg)
        {
            UpdateVMValues();
        }

        #endregion events handler

        #region Private Methods

        private void _updateLicenseTypeString()
        {
            // A license type other than these three keeps the previous LicenseTypeStr, but the
            // change is still raised below.
            switch (_licenseType)
            {
                case LicenseType.Normal:
                    LicenseTypeStr = rm.GetString("license_info_license_type_normal");
                    break;
                case LicenseType.Premium:
                    LicenseTypeStr = rm.GetString("license_info_license_type_premium");
                    break;
                case LicenseType.Trial:
                    LicenseTypeStr = rm.GetString("license_info_license_type_trial");
                    break;
            }

            RaisePropertyChanged("LicenseTypeStr");
        }

        private void _updateLicenseStatusString()
        {
            // Statuses other than Valid and Expired keep the previous text. Notification comes
            // only from the LicenseStatusStr setter.
            switch (_licenseStatus)
            {
                case LicenseStatus.Valid:
                    if (_licenseType == LicenseType.Trial)
                    {
                        LicenseStatusStr = rm.GetString("license_info_license_status_trial_valid");
                    }
                    else
                    {
                        LicenseStatusStr = rm.GetString("license_info_license_status_valid");
                    } 
                    break;

                case LicenseStatus.Expired:
                    LicenseStatusStr = rm.GetString("license_info_license_status_invalid");
                    break;
            }
        }
        #endregion Private Methods

        #region FlowTexts Properties
        public string TextLicenseInfoTitle {
            get
            {
                return _textLicenseInfoTitle;
            }
            set
            {
                SetProperty("TextLicenseInfoTitle", ref this._textLicenseInfoTitle, value);
            }
        }
        public string TextLicensedTo
        {
            get
            {
                return _textLicensedTo;
            }
            set
            {
                SetProperty("TextLicensedTo", ref this._textLicensedTo, value);
            }
        }
        public string TextHardwareId
        {
            get
            {
                return _textHardwareId;
            }
            set
            {
                SetProperty("TextHardwareId", ref this._textHardwareId, value);
            }
        }
        public string TextHostName
        {
            get
            {
                return _textHostName;
            }
            set
            {
                SetProperty("TextHostName", ref this._textHostName, value);
            }
        }
        public string TextMaxParticipants
        {
            get
            {
                return _textMaxParticipants;
            }
            set
            {
                SetProperty("TextMaxParticipants", ref this._textMaxParticipants, value);
            }
        }
        public string TextLicenseType
        {
            get
            {
                return _textLicenseType;
            }
            set
            {
                SetProperty("TextLicenseType", ref this._textLicenseType, value);
            }
        }
        public string TextExpires
        {
            get
            {
                return _textExpires;
            }
            set
            {
                SetProperty("TextExpires", ref this._textExpires, value);
            }
        }
        public string TextLicenseThisHost
        {
            get
            {
                return _textLicenseThisHost;
            }
            set
            {
                SetProperty("TextLicenseThisHost", ref this._textLicenseThisHost, value);
            }
        }
        public string TextRefresh
        {
            get
            {
                return _textRefresh;
            }
            set
            {
                SetProperty("TextRefresh", ref this._textRefresh, value);
            }
        }
        public string TextAllowConstructed
        {
            get
            {
                return _textAllowConstructed;
            }
            set
            {
                SetProperty("TextAllowConstructed", ref this._textAllowConstructed, value);
            }
        }
        public string TextMaxvPads
        {
            get
            {
                return _textMaxvPads;
            }
            set
            {
                SetProperty("TextMaxvPads", ref this._textMaxvPads, value);
            }
        }
        public string TextMaxHomewDown
        {
            get
            {
                return _textMaxHomewDown;
            }
            set
            {
                SetProperty("TextMaxHomewDown", ref this._textMaxHomewDown, value);
            }
        }
        public string TextLicenseSourceHost
        {
            get
            {
                return _textLicenseSourceHost;
            }
            set
            {
                SetProperty("TextLicenseSourceHost", ref this._textLicenseSourceHost, value);
            }
        }
        public string TextLicenseSourceServer
        {
            get
            {
                return _textLicenseSourceServer;
            }
            set
            {
                SetProperty("TextLicenseSourceServer", ref this._textLicenseSourceServer, value);
            }
        }
        public string TextPasteLicense
        {
            get
            {
                return _textPasteLicense;
            }
            set
            {
                SetProperty("TextPasteLicense", ref this._textPasteLicense, value);
            }
        }
        public string TextServerType
        {
            get
            {
                return _textServerType;
            }
            set
            {
                SetProperty("TextServerType", ref this._textServerType, value);
            }
        }
        public string TextServerUrl
        {
            get
            {
                return _textServerUrl;
            }
            set
            {
                SetProperty("TextServerUrl", ref this._textServerUrl, value);
            }
        }
        public string TextSave
        {
            get
            {
                return _textSave;
            }
            set
            {
                SetProperty("TextSave", ref this._textSave, value);
            }
        }
        public string TextClose
        {
            get
            {
                return _textClose;
            }
            set
            {
                SetProperty("TextClose", ref this._textClose, value);
            }
        }
        public string TextTitle
        {
            get
            {
                return _textTitle;
            }
            set
            {
                SetProperty("TextTitle", ref this._textTitle, value);
            }
        }
        public void SetModalMode(bool IsModelMode)
        {
            // Sets the modal window flag on the SessionController resolved from the container.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = IsModelMode;
        }
        #endregion FlowTexts Properties


        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            // A user language change always does the full refresh, including the computed strings.
            ChangeStringsLocalization(false);
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextLicenseInfoTitle = rm.GetString("license_info_title");
            TextHardwareId = rm.GetString("license_info_label_hardware_id");
            TextLicensedTo = rm.GetString("license_info_label_licensed_to");
            TextHostName = rm.GetString("license_info_label_host_name");
            TextMaxParticipants = rm.GetString("license_info_label_max_participants");
            TextLicenseType = rm.GetString("license_info_label_license_type");
            TextExpires = rm.GetString("license_info_label_expires");
            TextLicenseThisHost = rm.GetString("license_info_button_license_host");
            TextRefresh = rm.GetString("license_info_button_refresh");
            TextMaxvPads = rm.GetString("license_info_label_max_vpads");
            TextMaxHomewDown = rm.GetString("license_info_label_max_hw_down");
            TextAllowConstructed = rm.GetString("license_info_label_allow_constructed");
            TextLicenseSourceHost = rm.GetString("license_info_popup_label_souce_host");
            TextLicenseSourceServer = rm.GetString("license_info_popup_label_source_server");
            TextPasteLicense = rm.GetString("license_info_popup_label_paste_license");
            TextServerType = rm.GetString("license_info_popup_label_server_type");
            TextServerUrl = rm.GetString("license_info_popup_label_server_url");
            TextSave = rm.GetString("license_info_popup_button_save");
            TextClose = rm.GetString("license_info_popup_button_close");
            TextTitle = rm.GetString("license_info_popup_l_title");
            // With silentChange true, only the label texts are replaced. The type and status
            // strings and the computed AllowConstructed and Expires keep their old language until
            // the next non-silent change or UpdateVMValues.
            if (silentChange)
            {
                return;
            }
            _updateLicenseTypeString();
            _updateLicenseStatusString();
            RaisePropertyChanged("AllowConstructed");
            RaisePropertyChanged("Expires");
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            // Uses the same two header values as the constructor, following the touch mode flag
            // carried by the message.
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public override void Close()
        {
            // Closing is only announced through the message router with the LicenseInfo window id;
            // the popup state is not reset here.
            messageRouter.HandleMessage(new EventwindowsLicenseInfoMessage(EventWindows.LicenseInfo));
        }
    }
}
