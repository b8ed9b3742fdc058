using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// Compares the host system information with a platform's minimum values. RAM is in GB,
    /// free space and video memory in MB, processor speed in GHz. A value the host report does not
    /// hold counts as not met.
    /// </summary>
    public abstract class SystemRequirementsBase : ISystemRequirements
    {
        protected IHostSystemInfo systemInfo;

        protected abstract int[] MinOsVersion { get; }

        protected abstract double MinRam { get; }

        protected abstract double MinFreeSpace { get; }

        protected abstract double MinProcessorSpeed { get; }

        protected abstract double MinVideoMemory { get; }

        protected abstract int[] MinResolution { get; }

        protected abstract double MinExperienceRating { get; }

        protected abstract string DistributionName { get; }

        protected SystemRequirementsBase()
        {
        }

        protected SystemRequirementsBase(IHostSystemInfo systemInfo)
        {
            this.systemInfo = systemInfo;
        }

        /// <summary>
        /// Reads the host report on first use, so creating the object needs no native host.
        /// </summary>
        protected virtual void LoadSystemInfo()
        {
            if (systemInfo == null)
            {
                systemInfo = HostSystemInfo.GetHostSystemInfo();
            }
        }

        public bool AreRequirementsMet()
        {
            LoadSystemInfo();

            // Every check runs, so each one can report what it found.
            bool met = IsMinOsVersionMet();
            met &= IsDistributionMet();
            met &= IsMinRamMet();
            met &= IsMinFreeSpaceMet();
            met &= IsMinProcessorSpeedMet();
            met &= IsMinVideoMemoryMet();
            met &= IsMinResolutionMet();
            met &= IsMinExperienceRatingMet();
            return met;
        }

        /// <summary>
        /// Compares the first dotted version in the operating system text part by part, e.g.
        /// "Linux 2.6.32" against { 2, 6, 0 }.
        /// </summary>
        protected virtual bool IsMinOsVersionMet()
        {
            Match match = Regex.Match(systemInfo.OperatingSystem ?? String.Empty, @"\d+(\.\d+)+");
            if (!match.Success)
            {
                return false;
            }

            string[] parts = match.Value.Split('.');
            for (int i = 0; i < MinOsVersion.Length; i++)
            {
                int part = 0;
                if (i < parts.Length)
                {
                    int.TryParse(parts[i], out part);
                }

                if (part != MinOsVersion[i])
                {
                    return part > MinOsVersion[i];
                }
            }

            return true;
        }

        protected virtual bool IsDistributionMet()
        {
            return (systemInfo.OperatingSystem ?? String.Empty).IndexOf(DistributionName, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        protected virtual bool IsMinRamMet()
        {
            return ReadNumber(systemInfo.SystemMemory) >= MinRam;
        }

        /// <summary>
        /// Free space of the drive that holds the install directory.
        /// </summary>
        protected virtual bool IsMinFreeSpaceMet()
        {
            string path = String.IsNullOrEmpty(systemInfo.InstallDirectory) ? systemInfo.InstallDrive : systemInfo.InstallDirectory;
            if (String.IsNullOrEmpty(path))
            {
                return false;
            }

            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
                return drive.AvailableFreeSpace / (1024.0 * 1024.0) >= MinFreeSpace;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual bool IsMinProcessorSpeedMet()
        {
            return ReadNumber(systemInfo.CPU) >= MinProcessorSpeed;
        }

        public virtual bool IsMinVideoMemoryMet()
        {
            return ReadNumber(systemInfo.VideoMemory) >= MinVideoMemory;
        }

        /// <summary>
        /// The display text holds the resolution as width x height, e.g. "1024x768".
        /// </summary>
        protected virtual bool IsMinResolutionMet()
        {
            Match match = Regex.Match(systemInfo.VideoDisplay1 ?? String.Empty, @"(\d+)\s*[xX]\s*(\d+)");
            if (!match.Success)
            {
                return false;
            }

            return int.Parse(match.Groups[1].Value) >= MinResolution[0] && int.Parse(match.Groups[2].Value) >= MinResolution[1];
        }

        protected virtual bool IsMinExperienceRatingMet()
        {
            return ReadNumber(systemInfo.SystemExperienceRating) >= MinExperienceRating;
        }

        /// <summary>
        /// The last number in a text such as "Intel Core 2.4 GHz"; -1 when there is none.
        /// </summary>
        protected static double ReadNumber(string text)
        {
            MatchCollection matches = Regex.Matches(text ?? String.Empty, @"\d+(\.\d+)?");
            if (matches.Count == 0)
            {
                return -1;
            }

            return double.Parse(matches[matches.Count - 1].Value, CultureInfo.InvariantCulture);
        }
    }
}
