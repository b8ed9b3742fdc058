/*
 * Linux thresholds for the shared requirement checks, plus a distribution check that pulls a
 * version from the OperatingSystem text and requires at least 10.4. The experience-rating check
 * always reports success.
 */
using System;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using System.Text.RegularExpressions;

namespace SteamPunk.HostSystemUtility
{
    public class LinuxSystemRequirements : SystemRequirementsBase
    {
        private static ILog log = ApplicationContainer.Instance
            .ResolveConcrete<ILogManager>().GetLogger(typeof(LinuxSystemRequirements));

        protected override int[] MinOsVersion
        {
            get
            {
                // Version parts in major, minor, patch order; each read returns a new array.
                int[] minOsVersion = new int[3] { 2, 6, 0 };
                return minOsVersion;
            }
        }

        protected override double MinRam
        {
            get { return 1; }
        }

        protected override double MinFreeSpace
        {
            get { return 4096; }
        }

        protected override double MinProcessorSpeed
        {
            get { return 1; }
        }

        protected override double MinVideoMemory
        {
            get { return 128; }
        }

        protected override int[] MinResolution
        {
            get
            {
                // Width, then height, in pixels.
                int[] minScreenResolution = new int[2] { 1024, 768 };
                return minScreenResolution;
            }
        }

        protected override double MinExperienceRating
        {
            // IsMinExperienceRatingMet below returns true without reading this value.
            get { throw new NotImplementedException(); }
        }

        protected override string DistributionName
        {
            get { return "Ubuntu"; }
        }

        protected override bool IsMinExperienceRatingMet()
        {
            return true;
        }

        protected override bool IsDistributionMet()
        {
            // The base distribution check runs first, and the version is examined only when it
            // passes.
            if (! base.IsDistributionMet())
                return false;

            // Requires "Distribution=" followed somewhere by a dotted number. The greedy .*
            // stretches the match up to the last such number in the text.
            Match minVersionMatch = Regex.Match(systemInfo.OperatingSystem, @"Distribution=.*\d+\.\d+(\.\d+)?");
            if (!minVersionMatch.Success)
            {
                log.Error("A valid match was not found when examining the operating system info.");
                return false;
            }
            
            // Takes the first dotted number inside that span. For example, "Distribution=Name
            // 10.04" gives "10.04".
            Match versionMatch = Regex.Match(minVersionMatch.Value, @"\d+\.\d+(\.\d+)?");
            // Both patterns require major and minor digits, so verSplit always has two or three
            // parts.
            string [] verSplit = versionMatch.Value.Split('.');

            int major;
            int.TryParse(verSplit[0], out major);

            int minor;
            int.TryParse(verSplit[1], out minor);
            int patch;
            if (verSplit.Length == 3)
                int.TryParse(verSplit[2], out patch);
            else
                patch = 0;

            // Accepts 10.4 and later. "10.04" gives major 10 and minor 4 and passes, "10.10"
            // passes through minor > 4, and "9.10" fails on the major number. The patch has no
            // effect, because a parsed digit string is never negative.
            bool isMinVersionMet = (major == 10 && minor == 4) ? (patch >= 0)
                : (major == 10) ? (minor > 4) : (major > 10);

            if(! isMinVersionMet)
                log.Error("The distribution version did not meet the mimimum requirements of Ubuntu 10.04");
            
            return isMinVersionMet;
        }
    }
}
