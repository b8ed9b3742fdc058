namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Classes which implements Interface IApplicationProperties provides properties
    /// of application like Application Version, Database Version and such.
    /// </summary>
    public class ApplicationProperties : IApplicationProperties
    {
        private const string DefaultVersion = "0.0.0.0";

        private string databaseVersion;

        /// <summary>
        /// Initialize all values to their defaults
        /// ApplicationVersion = 0.0.0.0
        /// DatabaseVersion = 0.0.0.0
        /// IsDatabaseAvailable = false
        /// </summary>
        public ApplicationProperties() 
        {
            ApplicationVersion = DefaultVersion;
            DatabaseVersion = DefaultVersion;
            IsDatabaseAvailable = false;
        }

        public string ApplicationVersion
        {
            get;
            set;
        }

        public string DatabaseVersion
        {
            get
            {
              return databaseVersion; 
            }

            set
            {
                databaseVersion = value;
            }
        }
        public bool IsDatabaseAvailable
        {
            get; 
            set;
        }

        /// <summary>
        /// </summary>
        /// <returns>Returns true or false about if database needs to be generated </returns>
        public bool DatabaseNeedsToBeGenerated()
        {
            return DatabaseVersion == DefaultVersion;
        }

        /// <summary>
        /// Returns true or false based on if certain conditions are met
        /// </summary>
        /// <returns>Returns true or false in true conditions</returns>
        public bool DatabaseNeedsUpdate()
        {
            // An ungenerated database never reports as needing an update, so callers test
            // generation first.
            if (DatabaseNeedsToBeGenerated())
            {
                return false;
            }
            else
            {
                // System.Version throws on null or unparseable strings, so both versions must be
                // well-formed here.
                System.Version appVersion = new System.Version(ApplicationVersion);
                System.Version databaseVersion = new System.Version(DatabaseVersion);

                return (appVersion.Major != databaseVersion.Major
                    || appVersion.Minor != databaseVersion.Minor
                    || appVersion.Build != databaseVersion.Build);
            }
        }
    }
}
