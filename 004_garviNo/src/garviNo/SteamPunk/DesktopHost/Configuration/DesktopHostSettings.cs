/*
 * Holds the desktop host's seven switches and addresses, filled once from the appSettings section
 * and then handed out as one shared, mutable instance. GetSettings builds a default instance
 * through the constructor and overwrites each property from the key of the same name. Only after
 * every key is read does it store the object in the static field, so callers never see a half-read
 * one. Boolean keys go through ReadBool, while the two address keys are taken as written. Clone
 * copies all seven values between any two IHostSettings, so a property added to the interface must
 * be added there too.
 */
using System;
using System.Configuration;
using SteamPunk.HostSystemUtility;

namespace garviNo.SteamPunk.DesktopHost.Configuration
{
    /// <summary>
    /// The desktop host settings, read from the appSettings of the program's configuration file
    /// under the property names. A key that is missing or does not parse keeps the default.
    /// </summary>
    public class DesktopHostSettings : IHostSettings
    {
        /// <summary>
        /// Null until the first GetSettings call completes. It is assigned only after every key has
        /// been read, so if reading the configuration throws, it stays null and the next call tries
        /// again.
        /// </summary>
        private static DesktopHostSettings settings;

        public DesktopHostSettings()
        {
            DisableDatabaseSupport = false;
            GenerateTestData = false;
            GarviNoServiceUri = String.Empty;
            EnableWebClicker = false;
            WebClickerUri = String.Empty;
            UseStandards = false;
            EnableNativeInput = false;
        }

        public bool DisableDatabaseSupport { get; set; }

        public bool GenerateTestData { get; set; }

        public string GarviNoServiceUri { get; set; }

        public bool EnableWebClicker { get; set; }

        public string WebClickerUri { get; set; }

        public bool UseStandards { get; set; }

        public bool EnableNativeInput { get; set; }

        /// <summary>
        /// Loads the settings once; later calls return the same instance.
        /// </summary>
        public static IHostSettings GetSettings()
        {
            if (settings == null)
            {
                DesktopHostSettings loaded = new DesktopHostSettings();
                loaded.DisableDatabaseSupport = ReadBool("DisableDatabaseSupport", loaded.DisableDatabaseSupport);
                loaded.GenerateTestData = ReadBool("GenerateTestData", loaded.GenerateTestData);
                // A missing key yields null and keeps the empty default. A key present with an
                // empty value also gives an empty string, and any other text is used as written.
                loaded.GarviNoServiceUri = ConfigurationManager.AppSettings["GarviNoServiceUri"] ?? loaded.GarviNoServiceUri;
                loaded.EnableWebClicker = ReadBool("EnableWebClicker", loaded.EnableWebClicker);
                loaded.WebClickerUri = ConfigurationManager.AppSettings["WebClickerUri"] ?? loaded.WebClickerUri;
                loaded.UseStandards = ReadBool("UseStandards", loaded.UseStandards);
                loaded.EnableNativeInput = ReadBool("EnableNativeInput", loaded.EnableNativeInput);
                settings = loaded;
            }

            return settings;
        }

        /// <summary>
        /// Copies every setting from source onto target.
        /// </summary>
        public static void Clone(IHostSettings source, IHostSettings target)
        {
            target.DisableDatabaseSupport = source.DisableDatabaseSupport;
            target.GenerateTestData = source.GenerateTestData;
            target.GarviNoServiceUri = source.GarviNoServiceUri;
            target.EnableWebClicker = source.EnableWebClicker;
            target.WebClickerUri = source.WebClickerUri;
            target.UseStandards = source.UseStandards;
            target.EnableNativeInput = source.EnableNativeInput;
        }

        private static bool ReadBool(string key, bool defaultValue)
        {
            bool value;
            // bool.TryParse accepts true or false in any letter case, with surrounding spaces. A
            // missing key (null), or text such as yes or 1, fails the parse and returns
            // defaultValue.
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }
    }
}
