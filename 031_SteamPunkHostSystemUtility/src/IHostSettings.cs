namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// The desktop host's own settings: which services run and where the outside services are.
    /// </summary>
    public interface IHostSettings
    {
        /// <summary>
        /// When set, the default local database is not initialized at start.
        /// </summary>
        bool DisableDatabaseSupport { get; set; }

        /// <summary>
        /// A newly created local database is filled with test data.
        /// </summary>
        bool GenerateTestData { get; set; }

        /// <summary>
        /// Base address of the web services (updates, standards database, reporting).
        /// </summary>
        string GarviNoServiceUri { get; set; }

        bool EnableWebClicker { get; set; }

        /// <summary>
        /// Base address of the web clicker service, ending with a slash.
        /// </summary>
        string WebClickerUri { get; set; }

        bool UseStandards { get; set; }

        /// <summary>
        /// Native mouse and hot-key input from the platform host.
        /// </summary>
        bool EnableNativeInput { get; set; }
    }
}
