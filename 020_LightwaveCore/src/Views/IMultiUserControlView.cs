/*
 * Holds the multi-user mode, the fixed-background flag and a write-only device count, and sets
 * lock and visibility for each region by name.
 */
namespace Lightwave.Core.Views
{
    public interface IMultiUserControlView
    {
        MultiUserMode MultiUserMode { get; set; }
        int NumberOfConnectedStudentDevices { set; }
        bool UseFixedBackground { get; set; }
        /// <summary>
        /// Regions here are strings, not MultiUserRegion values.
        /// </summary>
        void SetRegionLockStatus(string region, bool isLocked);
        void SetRegionVisibilityStatus(string region, bool isVisible);
    }
}
