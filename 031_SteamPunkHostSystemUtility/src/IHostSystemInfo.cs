namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// System details of the host machine, as read from the host system XML.
    /// </summary>
    public interface IHostSystemInfo
    {
        string UniqueSystemId { get; set; }

        string OperatingSystem { get; set; }

        string SystemExperienceRating { get; set; }

        string CPU { get; set; }

        string SystemMemory { get; set; }

        string InstallDirectory { get; set; }

        string InstallDrive { get; set; }

        string NetworkAdapter1 { get; set; }

        string VideoDisplay1 { get; set; }

        string VideoDisplay2 { get; set; }

        string VideoMemory { get; set; }

        string CompositingManager { get; set; }

        string LibraryVersions { get; set; }
    }
}
