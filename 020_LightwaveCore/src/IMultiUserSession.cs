namespace Lightwave.Core
{
    using System;
    using System.Collections.Generic;
    using Lightwave.Core.Presenters;

    public interface IMultiUserSession
    {
        /// <summary>
        /// Raised with the new presenter device when the presenter changes.
        /// </summary>
        event Action<PresenterDevicePresenter> OnPresenterChanged;

        void AddPotentialPresenter(PresenterDevicePresenter potentialPresenter);
        void RemovePotentialPresenter(PresenterDevicePresenter potentialPresenter);
        void AddPotentialStudentAnnotationDevice(StudentAnnotationDevicePresenter potentialPresenter);
        void RemovePotentialStudentAnnotationDevice(StudentAnnotationDevicePresenter potentialPresenter);
        PresenterDevicePresenter Presenter { get; }
        /// <summary>
        /// Returns whether the given device became the presenter.
        /// </summary>
        bool MakePresenter(PresenterDevicePresenter newPresenter);

        /// <summary>
        /// Gets the device-id of the prev device that was in control of annotations.
        /// Typically holds 0 until first election has happened
        /// </summary>
        uint PreviousPresenterDeviceId { get; }

        /// <summary>
        /// Gets or sets the MUL mode.
        /// </summary>
        MultiUserMode MultiUserMode { get; set; }

        /// <summary>
        /// Gets the number of connected student devices
        /// </summary>
        int NumberOfConnectedStudentDevices { get; }

        /// <summary>
        /// Gets only the enabled regions (ie, for 2 users mode, only upto the first 2 regions are enabled
        /// NOTE: This gets the non-empty (devices assigned) regions and gets them in region order.
        /// Typically used by VotingScreen to populate with voting screen labels (For results)
        /// </summary>
        IEnumerable<MultiUserRegion> ActiveRegions { get; }

        /// <summary>
        /// Gets the student devices in the specified region.
        /// This typically used for people viewing serivce or results
        /// </summary>
        /// <param name="region">Region</param>
        /// <returns>The devices in region.  Sorted by priority</returns>
        IEnumerable<StudentAnnotationDevicePresenter> GetStudentDevicesInRegion(MultiUserRegion region);

        /// <summary>
        /// Gets a list of student devices currently managed.
        /// NOTE: This does NOT guarantee that the devices are sorted
        /// </summary>
        IEnumerable<StudentAnnotationDevicePresenter> StudentDevices { get; }

        /// <summary>
        /// Informs the session that the class is ending
        /// </summary>
        void EndSession();

        /// <summary>
        /// Gets or sets whether or not we should use the fixed background
        /// </summary>
        bool UseFixedBackground { get; set; }

        /// <summary>
        /// Gets if the device is visible to the teacher.
        /// This does not mean that the MUL group is visible;
        /// only the device in a vanilla sense
        /// </summary>
        /// <param name="multiUserName">The student device multi user name</param>
        /// <returns>Whether or not it is visible to the teacher</returns>
        bool IsDeviceVisible(string multiUserName);
        
        /// <summary>
        /// Gets whether or not the device is locked
        /// </summary>
        /// <param name="multiUserName">The student device multi user name</param>
        /// <returns>Whether or not the device is locked in the room</returns>
        bool IsDeviceLocked(string multiUserName);

        /// <summary>
        /// Gets whether or not the student device is zoomed.
        /// </summary>
        /// <param name="multiUserName">The student device multi user name</param>
        /// <returns>Whether or not the device is zoomed in</returns>
        bool IsDeviceZoomed(string multiUserName);

        /// <summary>
        /// Gets the region that the student device has been assigned to
        /// </summary>
        /// <param name="deviceId">Device to check</param>
        /// <returns>The region</returns>
        MultiUserRegion GetAssignedRegionForStudentDevice(uint deviceId);

        /// <summary>
        /// Gets the region priority (NOT RANK) for the device.  Devices are sorted by
        /// priority in the session, per region
        /// </summary>
        /// <param name="deviceId">Device id to look up</param>
        /// <returns>The priority.  Higher the number, lower the priority.  0 for none.  -1 for not found</returns>
        int GetMultiUserPriorityForStudentDevice(uint deviceId);
    }
}
