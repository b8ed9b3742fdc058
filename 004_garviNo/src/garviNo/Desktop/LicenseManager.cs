/*
 * Decides whether the product may be used and which features are on, and publishes the result as a
 * LicenseInfoMessage. Start resolves its services from the application container, builds the
 * message and broadcasts it. Every property read afterwards uses that cached message, so Start
 * must run before any of them. The message comes from a signed license.xml in the data folder when
 * one exists, checked against an RSA public key in the resources folder and against the machine
 * fingerprint. Otherwise it describes a 30-day trial counted from the creation time of a marker
 * file. A USB dongle holding an encrypted license file adds premium features on top, and
 * connecting or disconnecting it rebuilds and rebroadcasts the message through the
 * IsLicenseDongleConnected setter.
 */
namespace garviNo.Desktop
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Text;
    using System.Xml;
    using garviNo.Cornerstone.Configuration;
    using garviNo.Cornerstone.Domain.Entities;
    using garviNo.Cornerstone.Domain.Repositories;
    using garviNo.Cornerstone.DomainLibrary;
    using static garviNo.Cornerstone.DomainLibrary.SessionWork;
    using garviNo.Cornerstone.Messaging;
    using garviNo.Cornerstone.Utility;
    using garviNo.Starfish.UsageReporting;
    using SteamPunkMessaging;
    
    /// <summary>
    /// Checks product registration to determine if the product can be used.
    /// </summary>
    public class LicenseManager : ILicenseManager
    {
        /// <summary>
        /// Looked for at the root of a connected volume. It is appended directly to the volume
        /// string, so that string must already end with a path separator.
        /// </summary>
        private const string USBKEY_FILE_NAME = @"Insight360.lic";
        /// <summary>
        /// Hex string that GetPrivateKey combines with the dongle serial number to form the Triple
        /// DES key.
        /// </summary>
        private const string PUBLIC_KEY = @"REPLACE_WITH_DONGLE_KEY_HEX";

        private IPersistenceSessionManager sessionManager;
        private IProductRegistrationRepository registrationRepository;
        private IPlatformPathManager pathManager;
        private string dataPath;
        private string resourcePath;
        private IFingerprint fingerprintManager;
        
        /// <summary>
        /// These static services are resolved once, when the type is first used, so the application
        /// container must already hold them by then.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(LicenseManager));
        private static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        private static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

        /// <summary>
        /// Set before the dongle file is decrypted, so it holds the padded serial of the last
        /// dongle whose file was found, valid or not. It is kept after disconnection and tags the
        /// usage log entries.
        /// </summary>
        private string currentSerialNumber;

        /// <summary>
        /// Null until Start runs. The ILicenseManager properties dereference it, so reading them
        /// before Start throws a NullReferenceException.
        /// </summary>
        private LicenseInfoMessage licenseMessage;

        /// <summary>
        /// Read by GetLicenseInfo. Change it through the IsLicenseDongleConnected property so that
        /// the message is rebuilt and broadcast.
        /// </summary>
        private bool isLicenseDongleConnected = false;
        /// <summary>
        /// Serializes the check-and-create of Filters.dat in GetStartDate for this instance.
        /// </summary>
        private object fileLock = new object();

        public LicenseManager()
        {
        }

        /// <summary>
        /// Services and paths must be set before GetLicenseInfo, which reads dataPath,
        /// resourcePath, fingerprintManager, sessionManager and registrationRepository.
        /// </summary>
        public void Start()
        {
            sessionManager = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();
            registrationRepository = ApplicationContainer.Instance.ResolveConcrete<IProductRegistrationRepository>();
            pathManager = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>();
            dataPath = pathManager.DefaultDataPath;
            resourcePath = pathManager.ResourcesPath;

            fingerprintManager = ApplicationContainer.Instance.ResolveConcrete<IFingerprint>();

            licenseMessage = GetLicenseInfo();
            BroadcastLicenseInfo();
        }

        /// <summary>
        /// Every assignment rebuilds and broadcasts the license message, even one that sets the
        /// same value again.
        /// </summary>
        private bool IsLicenseDongleConnected
        {
            get 
            {
                return isLicenseDongleConnected;
            }
            set
            {
                isLicenseDongleConnected = value;
                licenseMessage = GetLicenseInfo();
                BroadcastLicenseInfo();
            }
        }

        /// <summary>
        /// Returns true only when the volume holds the license file and it decrypts to text that is
        /// not whitespace; the decrypted text is not otherwise examined. Any exception while
        /// reading or decrypting is logged and gives false.
        /// </summary>
        public bool LicenseDongleConnected(string volume, string serialNumber)
        {
            log.Debug(string.Format("LicenseDongleConnected Volume: {0}, SerialNumber: {1}", volume, serialNumber));

            string dongleLicenseFile = string.Format("{0}{1}", volume, USBKEY_FILE_NAME);
            if (File.Exists(dongleLicenseFile))
            {
                log.Debug(string.Format("File Found: {0}", dongleLicenseFile));
                try
                {
                    string encodedContent = GetLicenseFileContent(dongleLicenseFile);

                    // Left-pads with 'C' to ten characters, so "12345" becomes "CCCCC12345", which
                    // converts to 5 bytes. A serial of ten or more characters is unchanged. It
                    // must have even length and contain hex digits for HexStringToByteArray.
                    serialNumber = serialNumber.PadLeft(10, 'C');
                    currentSerialNumber = serialNumber;

                    string privateKey = GetPrivateKey(PUBLIC_KEY, serialNumber);

                    string decodedContent = Decode(privateKey, encodedContent);

                    if (!string.IsNullOrWhiteSpace(decodedContent))
                    {
                        log.Info("Valid dongle license.");
                        // The setter rebuilds and broadcasts the message before the usage entry is
                        // logged.
                        IsLicenseDongleConnected = true;
                        usageLog.Add(usageRepository.Create("LICENSE", string.Empty, "LICENSE_DONGLE_CONNECTED", currentSerialNumber));
                        return true;
                    }
                    else
                    {
                        log.Info("Invalid dongle license.");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error attempting to decode license file.", ex);
                }
            }
            else
            {
                log.Debug(string.Format("File NOT Found: {0}", dongleLicenseFile));
            }
            
            return false;
        }

        /// <summary>
        /// Always returns true. Clearing the flag rebroadcasts the message, and a disconnection is
        /// logged only if some dongle file was found earlier. The volume is used only for logging.
        /// </summary>
        public bool LicenseDongleDisconnected(string volume)
        {
            log.Debug(string.Format("LicenseDongleDisconnected Volume: {0}", volume));
            IsLicenseDongleConnected = false;

            if (currentSerialNumber != null)
            {                
                usageLog.Add(usageRepository.Create("LICENSE", string.Empty, "LICENSE_DONGLE_DISCONNECTED", currentSerialNumber));
            }
            return true;
        }

        #region Encrypt/Decrypt Methods

        /// <summary>
        /// Reads the whole file as UTF-8. Decode expects this text to be the ciphertext as hex
        /// digits and does not strip whitespace from it.
        /// </summary>
        private string GetLicenseFileContent(string dongleLicenseFile)
        {
            string content = string.Empty;
            using (StreamReader sr = new StreamReader(dongleLicenseFile, Encoding.UTF8))
            {
                content = sr.ReadToEnd();
                sr.Close();
            }

            return content;
        }

        /// <summary>
        /// IVlength is in bits. When the key holds at least IVlength/8 bytes, its first IVlength/8
        /// bytes are returned; for the 64-bit Triple DES block that is key bytes 0 to 7.
        /// </summary>
        private byte[] GetIVfromPrivateKey(byte[] privateKey, int IVlength)
        {
            byte[] abvKey = new byte[IVlength / 8]; // array for the key according to IV length
            if (IVlength / 8 > privateKey.Length) // if needed IV Length is bigger than default
            {
                IVlength = privateKey.Length; // then adjust IV size to fit private key size
            }
            Buffer.BlockCopy(privateKey, 0, abvKey, 0, IVlength / 8);
            return abvKey;  // private key prefix would be return as IV
        }

        /// <summary>
        /// XORs the serial bytes into the public key bytes starting at index 7, so a 10-character
        /// serial (5 bytes) changes key bytes 7 to 11. The key must be at least 7 plus the serial
        /// byte count long, or the loop throws IndexOutOfRangeException. The result is uppercase
        /// hex without dashes.
        /// </summary>
        private string GetPrivateKey(string publicKey, string serialNumber)
        {
            byte[] key1 = HexStringToByteArray(publicKey);
            byte[] key2 = HexStringToByteArray(serialNumber);

            for (int i = 0; i < key2.Length; i++)
            {
                key1[i + 7] = (byte)(key1[i + 7] ^ key2[i]);
            }

            return BitConverter.ToString(key1).Replace("-", "");
        }

        /// <summary>
        /// The Triple DES Key setter accepts only 16- or 24-byte keys, so the private key hex must
        /// convert to one of those lengths or this throws to the caller. A failed decryption
        /// returns an empty string, which LicenseDongleConnected treats as an invalid license.
        /// </summary>
        private string Decode(string privateKey, string content)
        {
            log.Debug(string.Format("PrivateKey Length={0}", privateKey.Length));
            log.Debug(string.Format("Content={0}, Length={1}", content, content.Length));
            
            byte[] key = HexStringToByteArray(privateKey);
            log.Info(string.Format("ByteArray Length={0}", key.Length));

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = key;
            // BlockSize is 64 bits, so the IV is the first 8 bytes of the key.
            tdes.IV = this.GetIVfromPrivateKey(key, tdes.BlockSize); // extracted from private key, first 8 bytes
            byte[] encodedData = HexStringToByteArray(content);
            log.Debug(string.Format("encodedData Length={0}", encodedData.Length));
            byte[] decodedData = DecryptBytes(tdes.CreateDecryptor(), encodedData);
            log.Debug(string.Format("decodedData Length={0}", decodedData.Length));

            return Encoding.UTF8.GetString(decodedData);
        }

        /// <summary>
        /// Decrypts with a single Read into a buffer as long as the ciphertext. Padding is removed
        /// on decryption, so a good read is shorter than the buffer and is copied out at its real
        /// length. A read that fills the whole buffer yields an empty array. A wrong key or bad
        /// padding makes Read throw, which is logged and also yields an empty array.
        /// </summary>
        private byte[] DecryptBytes(ICryptoTransform decryptor, byte[] content)
        {
            using (MemoryStream ms = new MemoryStream(content))
            {
                using (CryptoStream encStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                {
                    byte[] fromEncrypt = new byte[content.Length];
                    log.Debug(string.Format("fromEncrypt Length={0}", fromEncrypt.Length));

                    try
                    {
                        int read = encStream.Read(fromEncrypt, 0, fromEncrypt.Length);
                        log.Debug(string.Format("read={0}", read));

                        if (read < fromEncrypt.Length)
                        {
                            byte[] clearBytes = new byte[read];
                            log.Debug(string.Format("clearBytes Length={0}", clearBytes.Length));
                            Buffer.BlockCopy(fromEncrypt, 0, clearBytes, 0, read);
                            return clearBytes;
                        }
                        else
                        {
                            log.Debug("Not Supposed to get here!");
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Decrypt Failed!", ex);
                        return new Byte[0];
                    }
                }
                return new Byte[0];
            }
        }

        /// <summary>
        /// Two characters make each byte, high nibble first, so "0A1f" gives {0x0A, 0x1F}. An odd
        /// length throws.
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            if (hex.Length % 2 == 1)
            {
                throw new Exception("The binary key cannot have an odd number of digits");
            }
            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                // i << 1 is 2 * i, the index of the high-nibble character for byte i.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }

        /// <summary>
        /// Uses ASCII arithmetic. Codes below 58 are digits and subtract 48 ('7' is 55, giving 7).
        /// Codes below 97 are taken as uppercase and subtract 55 ('A' is 65, giving 10). Anything
        /// higher subtracts 87 ('f' is 102, giving 15).
        /// </summary>
        public static int GetHexVal(char hex)
        {
            int val = (int)hex;
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }

        #endregion

        #region ILicenseManager implementation

        /// <summary>
        /// Fixed at 100, whatever the license says.
        /// </summary>
        public int MaxConnectedSrsDevicesPerSession
        {
            get 
            {
                return 100;
            }
        }

        /// <summary>
        /// These properties read the cached message, so they reflect the state at the last
        /// GetLicenseInfo call.
        /// </summary>
        public bool IsLicenseValid
        {
            get 
            {
                return licenseMessage.IsValidLicense;
            }        
        }

        public bool IsTrialLicense
        {
            get { return licenseMessage.IsTrialMode; }
        }

        public bool IsAutoUpdateValid
        {
            get { return licenseMessage.IsAutoUpdateValid; }
        }

        /// <summary>
        /// Needs a valid license as well as the feature. A signed file whose fingerprint does not
        /// match therefore leaves this false.
        /// </summary>
        public bool EnableStudentTablet
        {
            get 
            {
                return licenseMessage.IsValidLicense && licenseMessage.StudentTabletEnabled;
            }
        }

        public bool EnableCloudDevice
        {
            get 
            {
                return licenseMessage.IsValidLicense && licenseMessage.WebAccessEnabled;
            }
        }

        public int MaxConnectedDevices
        {
            get { return licenseMessage.MaxConnectedDevices; }
        }

        /// <summary>
        /// Reads the Filters.dat creation time on each call, creating the file if it is missing.
        /// </summary>
        public DateTime StartDate
        {
            get { return GetStartDate; }
        }

        /// <summary>
        /// Malformed XML makes the parse throw before anything is written. Otherwise license.xml in
        /// the data folder is overwritten and the cached message is rebuilt, which checks the
        /// signature again. Unlike dongle changes, nothing is broadcast here.
        /// </summary>
        public void WriteLocalLicenseFile(string SignedLicenseFile)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the document from fetching external resources such as DTDs.
            xmlDoc.XmlResolver = null;
            xmlDoc.InnerXml = SignedLicenseFile;

            string licenseFilePath = Path.Combine(dataPath, "license.xml");
            xmlDoc.Save(licenseFilePath);

            licenseMessage = GetLicenseInfo();
        }

        #endregion

        #region Private Membes

        /// <summary>
        /// Resolves the router on every call and sends the cached message as it stands.
        /// </summary>
        public void BroadcastLicenseInfo()
        {
            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.HandleMessage(licenseMessage);
        }

        /// <summary>
        /// Builds a fresh message on every call. A signed license file decides the flags when
        /// present; without one, trial values are used; a connected dongle then overrides edition
        /// and student tablet. Any exception, for example a missing key file, a missing node whose
        /// Value is read, or a bad date, is logged, and the partly filled message is still
        /// returned. If the signature check fails, only StartDate and the dongle values are set.
        /// </summary>
        private LicenseInfoMessage GetLicenseInfo()
        {
            LicenseInfoMessage msg = new LicenseInfoMessage();
            msg.StartDate = GetStartDate;

            try
            {
                string licenseFilePath = Path.Combine(dataPath, "license.xml");
                if (File.Exists(licenseFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    // Whitespace handling at load changes the canonical text that the signature
                    // digest covers, so it has to match the way the file was signed.
                    xmlDoc.PreserveWhitespace = false;
                    xmlDoc.Load(licenseFilePath);


                    RSACryptoServiceProvider starfish = new RSACryptoServiceProvider();

                    string starfishPublicKey = File.ReadAllText(Path.Combine(resourcePath, "StarfishPublicKey.xml"));
                    starfish.FromXmlString(starfishPublicKey);

                    SignedXml verifier = new SignedXml(xmlDoc);

                    // Takes the first Signature element in the XML-DSig namespace. If there is
                    // none, the indexer yields null, LoadXml throws, and the outer handler catches
                    // it.
                    XmlNode signature = xmlDoc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0];

                    verifier.LoadXml((XmlElement)signature);

                    if (verifier.CheckSignature(starfish))
                    {
                        msg.IsActivated = true;

                        msg.IsRegistered = true;
                        msg.ActivationCode = xmlDoc.SelectSingleNode("//License/ActivationCode/text()").Value;

                        string fingerprintValue = xmlDoc.SelectSingleNode("//License/Fingerprint/text()").Value;
                        // A correctly signed file from another machine stays activated and
                        // registered but is not a valid license.
                        msg.IsValidLicense = fingerprintValue == fingerprintManager.FingerprintValue;

                        msg.IsAutoUpdateValid = true;

                        
                        XmlNode licenseNode = xmlDoc.SelectSingleNode("//License");

                        // Only a Version attribute that parses as 2 selects the second layout. A
                        // missing, unparseable or different value uses the first layout.
                        XmlAttribute attrVersion = licenseNode.Attributes["Version"];
                        if (attrVersion != null)
                        {
                            int version = 0;
                            if (Int32.TryParse(attrVersion.Value, out version) && version == 2)
                            {
                                ParseLicenseFileV2(xmlDoc, msg);
                            }
                            else
                            {
                                ParseLicenseFile(xmlDoc, msg);
                            }
                        }
                        else
                        {
                            ParseLicenseFile(xmlDoc, msg);
                        }                        
                    }
                }
                else
                {
                    // With no license file the product runs as a trial. Only the first
                    // registration is read, and only to learn whether any exists.
                    IProductRegistration reg = null;

                    sessionManager.DoTransactedWork(SessionType.ReadOnly,
                             session =>
                             {
                                 foreach (IProductRegistration reg2 in registrationRepository.GetAll())
                                 {
                                     reg = reg2;
                                     break;
                                 }
                             }
                         );

                    msg.IsRegistered = reg is IProductRegistration;
                    msg.IsActivated = false;
                    msg.IsTrialMode = true;
                    msg.ActivationCode = string.Empty;

                    // The start plus 30 days, cut to midnight: a start at 14:25 on day 1 gives
                    // 00:00 on day 31.
                    DateTime TrialExpirationDate = msg.StartDate.AddDays(30);
                    TrialExpirationDate = new DateTime(TrialExpirationDate.Year, TrialExpirationDate.Month, TrialExpirationDate.Day, 0, 0, 0);
                    
                    msg.TrialExpirationDate = TrialExpirationDate;
                    msg.WebAccessExpirationDate = TrialExpirationDate;
                    msg.StudentTabletExpirationDate = TrialExpirationDate;

                    // Set true without comparing the expiry date with the current time; the date
                    // only travels in the message.
                    msg.IsValidLicense = true;

                    SetTrialFeatures(msg);
                    // Set after SetTrialFeatures, which does not touch the device count.
                    msg.MaxConnectedDevices = 100;
                }
            }
            catch (Exception ex)
            {
                log.Error("Error checking license", ex);
            }

            // Applied after both paths and after any caught error, so a dongle always reports
            // Premium and student tablet. EnableStudentTablet still also needs IsValidLicense.
            if (isLicenseDongleConnected)
            {
                msg.EditionName = "Premium";

                msg.IsLicenseDonglePresent = true;
                msg.StudentTabletEnabled = true;
                msg.StudentTabletIsTrial = false;
                msg.StudentTabletIsSubscription = false;
            }

            return msg;
        }

        /// <summary>
        /// In the first layout, TrialMode, CloudDevice and StudentTablet count as true when they
        /// have any text at all, whatever that text says. ExpirationDate is required and parsed
        /// with the invariant culture, and its value is used for all three expiration fields.
        /// </summary>
        private void ParseLicenseFile(XmlDocument xmlDoc, LicenseInfoMessage msg)
        {
            msg.IsTrialMode = xmlDoc.SelectSingleNode("//License/TrialMode/text()") != null ? true : false;

            DateTime dtExpiration = DateTime.Parse(xmlDoc.SelectSingleNode("//License/ExpirationDate/text()").Value, CultureInfo.InvariantCulture);
            msg.TrialExpirationDate = dtExpiration;
            msg.WebAccessExpirationDate = dtExpiration;
            msg.StudentTabletExpirationDate = dtExpiration;

            msg.WebAccessEnabled = xmlDoc.SelectSingleNode("//License/CloudDevice/text()") != null ? true : false;
            msg.StudentTabletEnabled = xmlDoc.SelectSingleNode("//License/StudentTablet/text()") != null ? true : false;

            XmlNode xmlMaxNode = xmlDoc.SelectSingleNode("//License/MaxConnectedDevices/text()");
            int maxDevices = 100;
            if (xmlMaxNode != null)
            {
                // "25" gives 25, while "0", "-5" or "abc" fall back to 100.
                maxDevices = Int32.TryParse(xmlMaxNode.Value, out maxDevices) ? maxDevices : 100;
                maxDevices = maxDevices > 0 ? maxDevices : 100;
            }
            msg.MaxConnectedDevices = maxDevices;
        }

        /// <summary>
        /// A Trial element makes the license a trial with all features on, dated from its
        /// ExpirationDate attribute. Without one, the edition name and each feature element are
        /// read separately. A missing or unparseable date becomes DateTime.MinValue.
        /// </summary>
        private void ParseLicenseFileV2(XmlDocument xmlDoc, LicenseInfoMessage msg)
        {
           
            XmlNode xmlTrial = xmlDoc.SelectSingleNode("//License/Trial");
            msg.IsTrialMode = xmlTrial != null;

            if (msg.IsTrialMode)
            {
                DateTime dtTrialExpirationDate;
                TryGetAttribute(xmlTrial, "ExpirationDate", out dtTrialExpirationDate);
                msg.TrialExpirationDate = dtTrialExpirationDate;
                msg.WebAccessExpirationDate = dtTrialExpirationDate;
                msg.StudentTabletExpirationDate = dtTrialExpirationDate;

                SetTrialFeatures(msg);
            }
            else
            {
                XmlNode xmlEdition = xmlDoc.SelectSingleNode("//License/EditionName");
                if (xmlEdition != null)
                {
                    msg.EditionName = xmlEdition.InnerText;
                }

                XmlNode xmlWebAccess = xmlDoc.SelectSingleNode("//License/Features/Feature[@Name='WebAccess']");
                if (xmlWebAccess == null)
                {
                    msg.WebAccessEnabled = false;
                }
                else
                {
                    bool attrValue;
                    TryGetAttribute(xmlWebAccess, "IsTrial", out attrValue);
                    msg.WebAccessIsTrial = attrValue;

                    TryGetAttribute(xmlWebAccess, "IsSubscription", out attrValue);
                    msg.WebAccessIsSubscription = attrValue;

                    DateTime attrExpirationValue;
                    TryGetAttribute(xmlWebAccess, "ExpirationDate", out attrExpirationValue);
                    msg.WebAccessExpirationDate = attrExpirationValue;

                    // Trial or subscription features stay on only while their expiry is later than
                    // local now, so a missing date (MinValue) turns them off. A feature with
                    // neither flag is on whatever its date. Boolean.TryParse accepts "true" or
                    // "True" but not "1".
                    if (msg.WebAccessIsTrial || msg.WebAccessIsSubscription)
                    {
                        msg.WebAccessEnabled = msg.WebAccessExpirationDate > DateTime.Now;
                    }
                    else
                    {
                        msg.WebAccessEnabled = true;
                    }                    
                }

                // Student tablet follows the same rules as web access.
                XmlNode xmlStudentTablet = xmlDoc.SelectSingleNode("//License/Features/Feature[@Name='StudentTablet']");
                if (xmlStudentTablet == null)
                {
                    msg.StudentTabletEnabled = false;
                }
                else
                {
                    bool attrValue;
                    TryGetAttribute(xmlStudentTablet, "IsTrial", out attrValue);
                    msg.StudentTabletIsTrial = attrValue;

                    TryGetAttribute(xmlStudentTablet, "IsSubscription", out attrValue);
                    msg.StudentTabletIsSubscription = attrValue;

                    DateTime attrExpirationValue;
                    TryGetAttribute(xmlStudentTablet, "ExpirationDate", out attrExpirationValue);
                    msg.StudentTabletExpirationDate = attrExpirationValue;

                    if (msg.StudentTabletIsTrial || msg.StudentTabletIsSubscription)
                    {
                        msg.StudentTabletEnabled = msg.StudentTabletExpirationDate > DateTime.Now;
                    }
                    else
                    {
                        msg.StudentTabletEnabled = true;
                    }                    
                }
            }
        }

        /// <summary>
        /// Marks the edition and both features as trial and enabled. Dates and the device count are
        /// left as they are.
        /// </summary>
        private void SetTrialFeatures(LicenseInfoMessage msg)
        {
            msg.EditionName = "Trial";
            msg.WebAccessEnabled = true;
            msg.WebAccessIsSubscription = false;
            msg.WebAccessIsTrial = true;
            
            msg.StudentTabletEnabled = true;
            msg.StudentTabletIsSubscription = false;
            msg.StudentTabletIsTrial = true;
        }

        /// <summary>
        /// The out value is false when the attribute is missing or unparseable. Callers ignore the
        /// return value and rely on that default.
        /// </summary>
        private bool TryGetAttribute(XmlNode node, string attributeName, out bool attributeValue)
        {
            attributeValue = false;
            bool success = true;

            XmlAttribute attr = node.Attributes[attributeName];
            if (attr == null)
            {
                success = false;
            }
            else
            {
                success = Boolean.TryParse(attr.Value, out attributeValue);
            }

            return success;
        }

        /// <summary>
        /// Parses with the invariant culture. The out value is DateTime.MinValue when the attribute
        /// is missing or unparseable.
        /// </summary>
        private bool TryGetAttribute(XmlNode node, string attributeName, out DateTime attributeValue)
        {
            attributeValue = DateTime.MinValue;
            bool success = true;

            XmlAttribute attr = node.Attributes[attributeName];
            if (attr == null)
            {
                success = false;
            }
            else
            {
                success = DateTime.TryParse(attr.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out attributeValue);
            }

            return success;
        }

        /// <summary>
        /// The trial start is the creation time of Filters.dat, in local time. The file is created
        /// with random bytes the first time it is missing, and its contents are never read. If
        /// anything fails, yesterday's date is returned.
        /// </summary>
        private DateTime GetStartDate
        {
            get
            {
                DateTime startDate = DateTime.Today.AddDays(-1);

                try
                {
                    string filtersFilePath = Path.Combine(dataPath, "Filters.dat");

                    lock (fileLock)
                    {
                        if (!File.Exists(filtersFilePath))
                        {
                            // Only whether the file exists and when it was created matter; the
                            // random bytes do not.
                            Random random = new Random(Environment.TickCount);
                            byte[] buffer = new byte[2051];
                            random.NextBytes(buffer);
                            File.WriteAllBytes(filtersFilePath, buffer);
                        }

                        FileInfo fileInfo = new FileInfo(filtersFilePath);
                        startDate = fileInfo.CreationTime;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("Unable to read Filters.dat", ex);
                }

                return startDate;
            }
        }

        #endregion
    }
}
