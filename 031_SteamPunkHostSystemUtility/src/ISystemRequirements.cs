namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// Checks the host against the minimum requirements of the platform.
    /// </summary>
    public interface ISystemRequirements
    {
        /// <summary>
        /// True when every requirement is met.
        /// </summary>
        bool AreRequirementsMet();

        bool IsMinProcessorSpeedMet();

        bool IsMinVideoMemoryMet();
    }
}
