namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// Queries the native host for its hardware and software properties.
    /// </summary>
    public interface IHostSystemUtility
    {
        string OperatingSystem { get; }

        string CPU { get; }

        string SystemMemory { get; }

        string InstallDirectory { get; }

        string InstallDrive { get; }

        string NetworkAdapter { get; }

        string VideoDisplay1 { get; }

        string VideoDisplay2 { get; }

        string VideoMemory { get; }

        string SystemExperienceRating { get; }

        string CompositingManager { get; }

        string LibraryVersions { get; }

        /// <summary>
        /// The whole host report as an XML fragment of one element per property.
        /// </summary>
        string HostSystemInfoXML { get; }
    }
}
