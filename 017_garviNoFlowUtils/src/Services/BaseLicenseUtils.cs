/*
 * Keeps licensing data in user- and assembly-scoped isolated storage and tracks a trial period.
 * The host license is stored as given in one file and read back with its lines joined. The trial
 * record sits encoded in a second file as a fixed prefix followed by two yyyyMMdd dates.
 * GetTrialRemainingDays creates that record on first use, taking its first date from a preference
 * held in an INI file under the local application data folder. Unless the stored second date lies
 * in the future, it rewrites that date to now and counts days from the first. The prefSavedDate
 * property reads and writes the preference through loadPreference and savePreference on every
 * access.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.FlowUtils.Services
{
    /// <summary>
    /// Auxiliary methods for the license management.
    /// </summary>
    public static class BaseLicenseUtils
    {
        /// <summary>
        /// The Isolated Storage file name.
        /// </summary>
        private const string ISOLATED_STORAGE_FILE_NAME = "LocalHostFlowLicense.lic";

        /// <summary>
        /// The Isolated Storage file name for the trial data.
        /// </summary>
        private const string ISOLATED_STORAGE_FILE_TRIAL_NAME = "ImageUtils.dll";

        /// <summary>
        /// Isolated Storage encoding key
        /// </summary>
        private const string ISOLATED_STORAGE_ENCODING_KEY = "<ISOLATED_STORAGE_ENCODING_KEY>";

        /// <summary>
        /// The maximum number of trial days.
        /// </summary>
        private const int MAX_TRIAL_DAYS = 30;

        /// <summary>
        /// The logger instance for this class.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(BaseLicenseUtils));

        /// <summary>
        /// Sets the host encoded license.
        /// </summary>
        /// <param name="content">The content.</param>
        public static void SetHostEncodedLicense(string content)
        {
            //Save in Isolated Storage

            IsolatedStorageFile oIsolatedStorage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
            // FileMode.Create replaces any earlier license, so only the latest content is kept, in
            // the same user- and assembly-scoped store the readers open.
            IsolatedStorageFileStream oIsolatedStorageFileStream = new IsolatedStorageFileStream(ISOLATED_STORAGE_FILE_NAME, FileMode.Create, oIsolatedStorage);
            StreamWriter oStreamWriter = new StreamWriter(oIsolatedStorageFileStream);
            // WriteLine adds a line break, which GetHostEncodedLicense drops again when it joins
            // the lines it reads.
            oStreamWriter.WriteLine(content);
            oStreamWriter.Close();
            oIsolatedStorageFileStream.Close();

        }

        /// <summary>
        /// Gets the host encoded license.
        /// </summary>
        /// <returns></returns>
        public static string GetHostEncodedLicense()
        {
            // Stays empty when no license file exists, so callers get an empty string rather than
            // null.
            string strRs = string.Empty;

            IsolatedStorageFile oIsolatedStorage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);

            ////Check that file exists in Isolated Storage
            string[] arrFiles = oIsolatedStorage.GetFileNames(ISOLATED_STORAGE_FILE_NAME);
            // GetFileNames takes a search pattern, and the exact-name check keeps only the license
            // file itself.
            foreach (string oFiles in arrFiles)
            {
                if (oFiles == ISOLATED_STORAGE_FILE_NAME)
                {

                    //read file 
                    IsolatedStorageFileStream oIsolatedStorageFileStream = new IsolatedStorageFileStream(ISOLATED_STORAGE_FILE_NAME, FileMode.Open, oIsolatedStorage);
                    StreamReader oStreamReader = new StreamReader(oIsolatedStorageFileStream);

                    string line = oStreamReader.ReadLine();
                    while (line != null)
                    {
                        Console.WriteLine(line);
                        // Lines are joined without separators, so a multi-line license comes back
                        // as one string; each line is also echoed to the console.
                        strRs += line;
                        line = oStreamReader.ReadLine();
                    }
                    oStreamReader.Close();
                }
            }


            return strRs;
        }

        /// <summary>
        /// Gets the trial remaining days.
        /// </summary>
        /// <returns></returns>
        public static int GetTrialRemainingDays()
        {
            // Any exception, whether from storage, decoding or date parsing, is logged and gives a
            // result of 0.
            try
            {
                string fileContent = string.Empty;
                IsolatedStorageFile oIsolatedStorage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);

                ////Check that file exists in Isolated Storage
                string[] arrFiles = oIsolatedStorage.GetFileNames(ISOLATED_STORAGE_FILE_TRIAL_NAME);
                foreach (string oFiles in arrFiles)
                {
                    if (oFiles == ISOLATED_STORAGE_FILE_TRIAL_NAME)
                    {
                        //read file 
                        IsolatedStorageFileStream oIsolatedStorageFileStream = new IsolatedStorageFileStream(ISOLATED_STORAGE_FILE_TRIAL_NAME, FileMode.Open, oIsolatedStorage);
                        StreamReader oStreamReader = new StreamReader(oIsolatedStorageFileStream);

                        string line = oStreamReader.ReadLine();
                        while (line != null)
                        {
                            Console.WriteLine(line);
                            fileContent += line;
                            line = oStreamReader.ReadLine();
                        }
                        oStreamReader.Close();

                        // Only a record actually read from storage is decoded; a missing file
                        // leaves fileContent empty, and a new record is created below.
                        fileContent = CryptoUtils.Decode(ISOLATED_STORAGE_ENCODING_KEY, fileContent);
                    }
                }

                DateTime prefDt = DateTime.Now;
                // Reading prefSavedDate loads the preference from the INI file. If it is missing,
                // today's date is saved there, so later calls reuse it.
                if (String.IsNullOrEmpty(prefSavedDate))
                {
                    prefSavedDate = prefDt.ToString("yyyyMMdd");
                }
                else
                {
                    // A preference that does not parse as yyyyMMdd leaves prefDt at
                    // DateTime.MinValue, because TryParseExact sets its out value to the default
                    // on failure.
                    DateTime.TryParseExact(prefSavedDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out prefDt);
                }

                // prefDt is used only here, as the first date of a newly created record.
                if (string.IsNullOrEmpty(fileContent))
                {
                    //It hasn't been used yet, so it is created a new file to save the limit of days
                    fileContent = "ShowImages=" + prefDt.ToString("yyyyMMdd") + DateTime.Now.ToString("yyyyMMdd");

                    //Encode file content
                    string enc = CryptoUtils.Encode(ISOLATED_STORAGE_ENCODING_KEY, fileContent);

                    //Save in Isolated Storage
                    IsolatedStorageFileStream oIsolatedStorageFileStream = new IsolatedStorageFileStream(ISOLATED_STORAGE_FILE_TRIAL_NAME, FileMode.Create, oIsolatedStorage);
                    // The encoded text is what gets written, while fileContent keeps the plain
                    // text so the parsing below can read it directly.
                    StreamWriter oStreamWriter = new StreamWriter(oIsolatedStorageFileStream);
                    oStreamWriter.WriteLine(enc);
                    oStreamWriter.Close();
                    oIsolatedStorageFileStream.Close();
                }


                // The record ends with two 8-digit dates held in its last 16 characters; shorter
                // content makes Substring throw, which ends in the catch and a result of 0.
                string strDate = fileContent.Substring(fileContent.Length - 16, 16);

                // Both dates are built at midnight from fixed year, month and day offsets within
                // those 16 characters.
                DateTime dtInstall = new DateTime(int.Parse(strDate.Substring(0, 4)), int.Parse(strDate.Substring(4, 2)), int.Parse(strDate.Substring(6, 2)));
                DateTime dtMaxDate = new DateTime(int.Parse(strDate.Substring(8, 4)), int.Parse(strDate.Substring(12, 2)), int.Parse(strDate.Substring(14, 2)));

                log.Debug("INSTALL DATE: " + dtInstall.ToString());
                log.Debug("MAX DATE: " + dtMaxDate.ToString());

                // When the stored second date is later than the current time, the method returns 0
                // at once without rewriting the record.
                if (dtMaxDate > DateTime.Now)
                {
                    return 0;
                }
                else
                {
                    // Every call that reaches this branch resets the second date to now, so the
                    // record holds the date of the latest check.
                    dtMaxDate = DateTime.Now;
                    fileContent = "ShowImages=" + dtInstall.ToString("yyyyMMdd") + dtMaxDate.ToString("yyyyMMdd");

                    fileContent = CryptoUtils.Encode(ISOLATED_STORAGE_ENCODING_KEY, fileContent);

                    //Save in Isolated Storage
                    IsolatedStorageFileStream oIsolatedStorageFileStream = new IsolatedStorageFileStream(ISOLATED_STORAGE_FILE_TRIAL_NAME, FileMode.Create, oIsolatedStorage);
                    StreamWriter oStreamWriter = new StreamWriter(oIsolatedStorageFileStream);
                    oStreamWriter.WriteLine(fileContent);
                    oStreamWriter.Close();
                    oIsolatedStorageFileStream.Close();

                    // Days counts whole elapsed days. A first date 10 days back gives 30 - 10 =
                    // 20, and one more than 30 days back gives a negative value.
                    return MAX_TRIAL_DAYS - dtMaxDate.Subtract(dtInstall).Days;
                }
            }
            catch (Exception ex)
            {
                log.Error("GetTrialRemainingDays exception", ex);
            }

            return 0;
        }


        /// <summary>
        /// Public copy of the preference value; the getter overwrites it from the INI file on each
        /// read.
        /// </summary>
        public static String _prefSavedDate;
        public static String prefSavedDate
        {
            get
            {
                // Every read goes back to the file, and a load failure yields null, which
                // GetTrialRemainingDays treats as missing.
                _prefSavedDate = BaseLicenseUtils.loadPreference("ImagePreferences");
                return _prefSavedDate;
            }
            set
            {
                _prefSavedDate = value;
                BaseLicenseUtils.savePreference("ImagePreferences", _prefSavedDate);
            }
        }

        /// <summary>
        /// Reads a key from the preferences section of flow_rt.dat in the local application data
        /// folder; errors are printed to the console and give null.
        /// </summary>
        private static string loadPreference(string name)
        {
            try
            {
                IniParser inipParser = new IniParser(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "flow_rt.dat"));
                return inipParser.GetSetting("preferences", name);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR loading preferences:" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Writes a key to the same file by deleting the setting, adding it again with the new
        /// value and saving. Errors are only printed to the console, not thrown.
        /// </summary>
        private static void savePreference(string name, string value)
        {
            try
            {
                IniParser inipParser = new IniParser(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "flow_rt.dat"));
                inipParser.DeleteSetting("preferences", name);
                inipParser.AddSetting("preferences", name, value);
                inipParser.SaveSettings();
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR saving preferences:" + ex.Message);
            }
        }

    }
}
