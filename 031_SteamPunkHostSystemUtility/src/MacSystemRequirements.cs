/*
 * macOS thresholds for the shared requirement checks. Only the OS version, RAM and free space
 * carry numbers. The other threshold properties throw NotImplementedException, while the
 * processor, video memory, resolution, experience-rating and distribution checks are overridden to
 * return true.
 */
using System;

namespace SteamPunk.HostSystemUtility
{
    public class MacSystemRequirements : SystemRequirementsBase
    {
        protected override int[] MinOsVersion
        {
            get
            {
                int[] minOsVersion = new int[3] { 10, 6, 4 };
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
            get { throw new NotImplementedException(); }
        }

        protected override double MinVideoMemory
        {
            get { throw new NotImplementedException(); }
        }

        protected override int[] MinResolution
        {
            get { throw new NotImplementedException(); }
        }

        protected override double MinExperienceRating
        {
            get { throw new NotImplementedException(); }
        }

        protected override string DistributionName
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Reports the requirement met without reading MinProcessorSpeed, which would throw.
        /// </summary>
        public override bool IsMinProcessorSpeedMet()
        {
            return true;
        }

        public override bool IsMinVideoMemoryMet()
        {
            return true;
        }

        protected override bool IsMinResolutionMet()
        {
            return true;
        }

        protected override bool IsMinExperienceRatingMet()
        {
            return true;
        }

        /// <summary>
        /// Returns true without reading DistributionName, which would throw.
        /// </summary>
        protected override bool IsDistributionMet()
        {
            return true;
        }
    }
}
