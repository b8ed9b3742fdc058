/*
 * Works out which license the application runs under and publishes it to the rest of the program.
 * RequestLicense starts a background thread that tries the sources in a fixed order: a USB volume
 * holding a license file, then the license server (when configured), then a license stored on the
 * host, and finally the local trial counter. Each encoded license is decoded with a secret derived
 * from a built-in client key and a hardware id, and then parsed from XML. Whatever is chosen
 * replaces the shared _currentLicense. _raiseLicenseChange then shows a notification, routes a
 * change message, records a stats event and sets the session's first-advice flags.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using FlowDomain;
using garviNo.FlowUtils.Services;
using FlowDomainDTO.Services;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;

namespace garviNo.Flow.Services
{
    public class FlowLicenseManager
    {
        /// <summary>
        /// Older key material. It is used only in GetLicenseFromUsbKey, as a second try when a USB
        /// file does not decode with CLIENT_KEY_2.
        /// </summary>
        private const string CLIENT_KEY_1_6 = "CLIENT_KEY_1_6_PLACEHOLDER";
        /// <summary>
        /// Key material combined with a hardware id (host, server host or dongle) to derive the
        /// secret for every decode in this class.
        /// </summary>
        private const string CLIENT_KEY_2 = "CLIENT_KEY_2_PLACEHOLDER";
        /// <summary>
        /// Name of the license file looked for directly under each USB volume's DevicePath.
        /// </summary>
        private const string USBKEY_FILE_NAME = "Flow.lic";

        private static bool _isChange = false;
        /// <summary>
        /// Replaced as a whole by each license lookup rather than edited in place, so callers
        /// holding an earlier reference keep the old object.
        /// </summary>
        private LicenseInfo _currentLicense;

        IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        private static ILog _log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(FlowLicenseManager));
        Thread _requesThread;
        System.Resources.ResourceManager rm = ApplicationContainer.Instance.ResolveConcrete<System.Resources.ResourceManager>();

        /// <summary>
        /// Fills the license with trial defaults so that GetCurrentLicense returns a usable object
        /// before RequestLicense has finished.
        /// </summary>
        public FlowLicenseManager()
        {
            _currentLicense = new LicenseInfo();
            _currentLicense.SetDefaultTrialValues();
        }

        public LicenseInfo GetCurrentLicense()
        {
            return _currentLicense;
        }

        /// <summary>
        /// Returns at once and does the lookup on a new thread, so _currentLicense changes later
        /// and listeners learn of it through _raiseLicenseChange. The new thread copies the
        /// caller's CurrentCulture so notification text is built in the same culture.
        /// </summary>
        public void RequestLicense()
        {
            _requesThread = new Thread(_doRequestLicense);
            _requesThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            _requesThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            _requesThread.Start();
        }

        /// <summary>
        /// Get the host current license
        /// </summary>
        /// <returns>the host current license</returns>
        public LicenseInfo GetHostLicense()
        {
            string licenseContent = GetHostEncodedLicense();
            if (string.IsNullOrWhiteSpace(licenseContent))
            {
                return null;
            }
            // The secret depends on this machine's hardware id, so a host license stored for
            // another machine does not decode here.
            string privateKey = CryptoUtils.GetSecretKey(CLIENT_KEY_2, FlowBaseConfig.HostHardwareId);
            string xmlLicense = CryptoUtils.Decode(privateKey, licenseContent);
            LicenseInfo license = LicenseDtoUtils.GetLicenseFromXml(xmlLicense);
            // A license that parses but has no LicensedTo is treated as absent. IsValid holds only
            // while the expiration date is strictly later than now.
            if (license != null && !string.IsNullOrWhiteSpace(license.LicensedTo))
            {
                license.IsValid = (license.ExpirationDate.CompareTo(DateTime.Now) > 0);
                license.LicenseHardwareId = FlowBaseConfig.HostHardwareId;
                license.LicenseSource = LicenseSource.Host;
                return license;
            }
            return null;
        }

        public string GetHostEncodedLicense()
        {
            string result = BaseLicenseUtils.GetHostEncodedLicense();
            return result;
        }

        /// <summary>
        /// Called by LicenseServerConnector with the text the server returned. The secret comes
        /// from serverHostId rather than this host's id.
        /// </summary>
        public LicenseInfo GetServerLicense(string encodedLicense, string serverHostId)
        {
            string privateKey = CryptoUtils.GetSecretKey(CLIENT_KEY_2, serverHostId);
            string xmlLicense = CryptoUtils.Decode(privateKey, encodedLicense);
            LicenseInfo license = LicenseDtoUtils.GetLicenseFromXml(xmlLicense);
            if (license != null && !string.IsNullOrWhiteSpace(license.LicensedTo))
            {
                license.IsValid = (license.ExpirationDate.CompareTo(DateTime.Now) > 0);
                license.LicenseHardwareId = serverHostId;
                license.LicenseSource = LicenseSource.Server;

                return license;
            }
            return null;
        }

        /// <summary>
        /// Checks each USB volume and returns the first license that decodes, has not expired,
        /// names a holder and allows more than zero participants. If none passes, the result is the
        /// last license decoded (which may be invalid), or null when no volume held a decodable
        /// file.
        /// </summary>
        public LicenseInfo GetLicenseFromUsbKey()
        {
            LicenseInfo license = null;
            List<UsbVolumeInfo> volumes = ApplicationContainer.Instance.ResolveConcrete<ILicenseUtils>().GetUsbDevices();
            foreach (UsbVolumeInfo volume in volumes)
            {
                if (_checkUsbKeyFile(volume))
                {
                    string licenseContent = _getUsbKeyFileContent(volume);
                    // Pads short device ids on the left to ten characters, so "12345" becomes
                    // "CCCCC12345". Ids of ten or more characters are left unchanged.
                    string dongleId = volume.DeviceHardwareId.PadLeft(10, 'C'); ;
                    string privateKey = CryptoUtils.GetSecretKey(CLIENT_KEY_2, dongleId);
                    string xmlLicense = CryptoUtils.Decode(privateKey, licenseContent);
                    license = LicenseDtoUtils.GetLicenseFromXml(xmlLicense);
                    if (license == null)
                    {
                        // get license with the old key, 1.6.x
                        privateKey = CryptoUtils.GetSecretKey(CLIENT_KEY_1_6, dongleId);
                        xmlLicense = CryptoUtils.Decode(privateKey, licenseContent);
                        license = LicenseDtoUtils.GetLicenseFromXml(xmlLicense);
                    }
                    if (license != null)
                    {
                        license.IsValid = (license.ExpirationDate.CompareTo(DateTime.Now) > 0);
                        // A license that fails this check does not stop the loop, so a later
                        // volume can still supply a passing one.
                        if (license != null && license.IsValid &&
                            !string.IsNullOrWhiteSpace(license.LicensedTo) && license.MaxParticipants > 0)
                        {
                            license.LicenseSource = LicenseSource.Usb;
                            license.LicenseHardwareId = dongleId;
                            return license;
                        }
                    }
                }
            }
            return license;
        }

        /// <summary>
        /// Only checks that the text decodes, under mediaId, into a license naming a holder.
        /// Expiration is not looked at.
        /// </summary>
        public bool CheckLicense(string mediaId, string encodedLicense)
        {
            string privateKey = CryptoUtils.GetSecretKey(CLIENT_KEY_2, mediaId);
            string xmlLicense = CryptoUtils.Decode(privateKey, encodedLicense);
            LicenseInfo license = LicenseDtoUtils.GetLicenseFromXml(xmlLicense);
            return (license != null && !string.IsNullOrWhiteSpace(license.LicensedTo));
        }

        public void SetHostEncodedLicense(string content)
        {
            BaseLicenseUtils.SetHostEncodedLicense(content);
        }

        private int _getTrialRemainingDays()
        {
            return BaseLicenseUtils.GetTrialRemainingDays();
        }

        private bool _checkUsbKeyFile(UsbVolumeInfo usbVolume)
        {
            bool isOk = File.Exists(usbVolume.DevicePath + Path.DirectorySeparatorChar + USBKEY_FILE_NAME);
            return isOk;
        }

        private string _getUsbKeyFileContent(UsbVolumeInfo usbVolume)
        {
            string licenseFile = usbVolume.DevicePath + Path.DirectorySeparatorChar + USBKEY_FILE_NAME;
            // Reads the whole file as UTF-8 and hands it to the decoder unchanged.
            StreamReader sr = new StreamReader(licenseFile, Encoding.UTF8);
            string result = sr.ReadToEnd();
            sr.Close();
            return result;
        }

        private void _showNewLicenseNodification()
        {
            string messageKey = string.Empty;
            List<string> messageArgs = new List<string>();

            // For a license type other than these three, messageKey stays empty and an empty
            // argument list is shown.
            switch (_currentLicense.LicenseType)
            {
                case LicenseType.Trial:
                    if (_currentLicense.IsValid)
                    {
                        messageKey = "license_manager_notification_trial";
                        // The trial message gets two arguments, remaining days and then vpad
                        // limit, while the normal and premium messages get only the vpad limit.
                        messageArgs.Add(_currentLicense.TrialRemainingDays.ToString());
                        messageArgs.Add(_currentLicense.MaxVpads.ToString());
                    }
                    else
                    {
                        messageKey = "license_manager_notification_trial_expired";
                    }
                    break;
                case LicenseType.Normal:
                    if (_currentLicense.IsValid)
                    {
                        messageKey = "license_manager_notification_normal";
                        messageArgs.Add(_currentLicense.MaxVpads.ToString());
                    }
                    else
                    {
                        messageKey = "license_manager_notification_normal_expired";
                    }
                    break;
                case LicenseType.Premium:
                    if (_currentLicense.IsValid)
                    {
                        messageKey = "license_manager_notification_premium";
                        messageArgs.Add(_currentLicense.MaxVpads.ToString());
                    }
                    else
                    {
                        messageKey = "license_manager_notification_premium_expired";
                    }
                    break;
            }

            INotificationCenter notifyCenter = ApplicationContainer.Instance.ResolveConcrete<INotificationCenter>();
            string iconPath = notifyCenter.INFO_ICON;
            // The message shows for 5 (in whatever unit ShowMessage uses). Its id is the number of
            // seconds since midnight, for example 46800 at 13:00.
            notifyCenter.ShowMessage(messageKey, 5, iconPath, NotificationType.Others,
                (int)DateTime.Now.TimeOfDay.TotalSeconds, messageArgs, String.Empty);
        }

        /// <summary>
        /// Runs on the request thread. Each branch that finds a license raises the change and
        /// returns, so the later sources are tried only when the earlier ones yield nothing.
        /// </summary>
        private void _doRequestLicense()
        {
            // Initialize session variables with default trial values
            _currentLicense = new LicenseInfo();
            _currentLicense.SetDefaultTrialValues();
            // Starts from trial values with expired quotas, so only the trial branch at the end
            // grants trial quotas.
            _currentLicense.SetExpiredQuotes();

            // Set the host hardware id
            _currentLicense.LicenseHardwareId = FlowBaseConfig.HostHardwareId;

            LicenseInfo license = this.GetLicenseFromUsbKey();
            if (license != null)
            {
                license.LicenseSource = LicenseSource.Usb;
                _currentLicense = license;
                // An expired USB license is still adopted, but it is marked invalid and given
                // expired quotas.
                if (_currentLicense.ExpirationDate < DateTime.Now)
                {
                    _currentLicense.IsValid = false;
                    _currentLicense.SetExpiredQuotes();
                }

                _raiseLicenseChange();
                return;
            }

            license = null;
            // The server is asked only when the server option is on and both the host id and the
            // server URL are set.
            if (FlowBaseConfig.UseLicenseServer && !string.IsNullOrWhiteSpace(FlowBaseConfig.HostHardwareId) && !string.IsNullOrWhiteSpace(FlowBaseConfig.LicenseServerUrl))
            {
                license = LicenseServerConnector.GetServerLicense(FlowBaseConfig.HostHardwareId,
                    FlowBaseConfig.LicenseServerUrl, (ServerType)FlowBaseConfig.LicenseServerType);
            }

            // Valido el server hard key
            if (license != null && license.IsValid)
            {
                license.LicenseSource = LicenseSource.Server;
                _currentLicense = license;
                if (_currentLicense.ExpirationDate < DateTime.Now)
                {
                    _currentLicense.IsValid = false;
                    _currentLicense.SetExpiredQuotes();
                }

                _raiseLicenseChange();
                return;
            }

            // Valido el host
            if (!FlowBaseConfig.UseLicenseServer ||
                string.IsNullOrWhiteSpace(FlowBaseConfig.HostHardwareId) ||
                string.IsNullOrWhiteSpace(FlowBaseConfig.LicenseServerUrl))
            {
                license = GetHostLicense();
            }
            if (license != null)
            {
                // A decoded host license is first marked valid, and the expiration check below can
                // then turn that back to invalid.
                license.IsValid = true;
                license.LicenseSource = LicenseSource.Host;
                _currentLicense = license;
                if (_currentLicense.ExpirationDate < DateTime.Now)
                {
                    _currentLicense.IsValid = false;
                    _currentLicense.SetExpiredQuotes();
                }

                _raiseLicenseChange();
                return;
            }

            // The last step, reached when no license source gave a result.
            int days = _getTrialRemainingDays();
            if (days > 0)
            {
                _currentLicense.SetTrialQuotes();
                _currentLicense.TrialRemainingDays = days;
                // With 10 days left, the expiration becomes now plus 10 days and trial quotas
                // apply.
                _currentLicense.ExpirationDate = DateTime.Now.AddDays(days);
            }
            else
            {
                // days is zero or less here, so the expiration is today or in the past, and the
                // license is marked expired.
                _currentLicense.ExpirationDate = DateTime.Now.AddDays(days);
                _currentLicense.SetExpiredQuotes();
                _currentLicense.IsValid = false;
                _currentLicense.Status = LicenseStatus.Expired;
            }

            _raiseLicenseChange();
        }

        /// <summary>
        /// Every outcome of a lookup ends here. The notification reads _currentLicense, so this
        /// must run only after the field has been replaced.
        /// </summary>
        private void _raiseLicenseChange()
        {
            _showNewLicenseNodification();
            messageRouter.HandleMessage(new CurrentLicenseChangedMessage());
            StatsManager.trackEvent("License", _currentLicense.LicenseType.ToString(), _currentLicense.MaxVpads.ToString());
            _isChange = true;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsFirstAdviseOfUsers = true;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsFirstAdviseOfvPads = true;
        }
    }

}
