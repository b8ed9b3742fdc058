/*
 * Holds process-wide settings shared by the application's services: the staging folders, feature
 * flags set from platform capabilities, a file requested on the command line, and the current
 * locale. All members are static; TBApplication fills them at startup, and services such as
 * PrintController read them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Properties;
using garviNo.TestBuilder.Services;
using garviNo.FlowUtils.Services;
using garviNo.Cornerstone.Domain.Entities;
using FlowDomain;

namespace garviNo.TestBuilder.Services
{
    public static class TBGlobalConfig
    {
        /// <summary>
        /// Parent of every staging folder; it ends with a separator, so names can be appended
        /// directly.
        /// </summary>
        public static string base_folder = Path.GetTempPath() + "TB_stage" + Path.DirectorySeparatorChar;
        /// <summary>
        /// Default stage folder named by the current tick count. TBApplication replaces it with a
        /// folder it has actually created, or with the system temp path if that fails.
        /// </summary>
        public static string temp_folder = base_folder + DateTime.Now.Ticks.ToString() + Path.DirectorySeparatorChar;
        public static string GalleryFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar+ "Gallery" + Path.DirectorySeparatorChar;
        public static bool PrintAvailable = false;
        public static bool PreviewAvailable = false;
        public static bool ImportFromPPTAvailable = false;
        public static bool IsLoadingFile = false;
        /// <summary>
        /// Two-letter language of the thread culture when the type loads, e.g. "es" for es-ES,
        /// until setLocale changes it.
        /// </summary>
        private static string _locale = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.ToString ();

        private static string _imageNotAvailableFileName = "imagenotfound.png";

        public static string HostId;
        public static string CommandLineFilePath;
        public static bool HasCommandLineArgs;

        /// <summary>
        /// Obtiene el lenguaje seleccionado con el formato TwoLetterISOLanguageName
        /// </summary>
        public static string getLocale()
        {
            return _locale;
        }
        /// <summary>
        /// Configura el idioma en formato TwoLetterISOLanguageName
        /// </summary>
        public static void setLocale(string newLocale,bool silentChange = false)
        {
            _locale = newLocale;
            // Unless silentChange is set, the value is also saved to user settings so it is
            // restored on the next start; TBApplication passes true when restoring that saved
            // value.
            if (!silentChange)
            {
                Settings.Default.lenguage = _locale;
                Settings.Default.Save();
            }

        }
        /// <summary>
        /// Builds the placeholder image path in the Resources folder next to the executing
        /// assembly; it does not check that the file exists.
        /// </summary>
        public static string GetImageNotAvailableFullPath()
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "Resources" + Path.DirectorySeparatorChar + _imageNotAvailableFileName;
            return path;
        }
    }
}
