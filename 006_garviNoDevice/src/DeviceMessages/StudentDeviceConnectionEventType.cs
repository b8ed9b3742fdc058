namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// The values are powers of two, so the events can be combined as flags.
    /// </summary>
    public enum StudentDeviceConnectionEventType
    {
        Connected = 1,
        Disconnected = 2,
        PresenterChange = 4,
        // Names used by the multi-user session, presenters and annotation manager.
        DeviceConnected = Connected,
        DeviceDisconnected = Disconnected,
        Disconnecting = Disconnected,
        PresenterChanged = PresenterChange,
        PresenterNameUpdate = PresenterChange,
        StudentBecomesPresenter = PresenterChange
    }

    /// <summary>
    /// Byte-sized so it fits in one packet byte; TeacherInitiated is 0, the default value.
    /// </summary>
    public enum StudentDisconnectReason : byte
    {
        TeacherInitiated = 0,
        StudentInitiated,
        StudentConfirmationFailed,
        StudentDeclinedToConfirmIdentity = StudentConfirmationFailed,
        /// <summary>
        /// Disconnects the desktop makes for other reasons (device cap, session end).
        /// </summary>
        Unspecified
    }
}
