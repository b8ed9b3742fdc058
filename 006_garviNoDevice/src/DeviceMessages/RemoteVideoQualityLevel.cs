namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// The member order sets the numeric values, so Medium is 0; inserting a member shifts those
    /// that follow.
    /// </summary>
    public enum RemoteVideoQualityLevel
    {
        Medium,
        Low,
        High,
        Unknown,
        /// <summary>
        /// The level follows the measured bandwidth.
        /// </summary>
        Automatic
    }
}
