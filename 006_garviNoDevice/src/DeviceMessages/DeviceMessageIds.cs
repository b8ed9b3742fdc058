/*
 * Numbers the device connection states and every message kind a device message can report through
 * its MessageId property. Most ids are implicit and count up by one from the previous member, so a
 * member's position decides its number.
 */
namespace garviNo.Device.DeviceMessages
{
    /// <summary>
    /// Connected is member 0, so an unassigned DeviceConnectionStatus reads as Connected, not
    /// NotConnected.
    /// </summary>
    public enum DeviceConnectionStatus
    {
        Connected,
        NotConnected,
        NA,
    }

    /// <summary>
    /// Numbering starts at 1, so a default DeviceMessageId of 0 matches no member. Inserting a
    /// member shifts every implicit value after it up to the next explicit one, and inserting after
    /// GeneralPurposeError shifts everything to the end, which changes what existing message
    /// classes report.
    /// </summary>
    public enum DeviceMessageId
    {
        Connected = 1,
        Dummy,
        ButtonClick,
        PageActive,
        Pointer,
        PointerSetup,
        MouseButtonState,
        AnnotationStatus,
        RequestLessonZoneStatus,
        RequestLogicalClass,
        LogicalClassInfo,
        LessonZoneStatus,
        /// <summary>
        /// The explicit 14 leaves 13 unused, because LessonZoneStatus just above is 12.
        /// </summary>
        CaptureScreenshotStatus = 14,
        ScreenshotViewStatus,
        RequestFavorites,
        Favorites,
        InitialLessonZoneState,
        Keyboard,
        ControlVideoFeed,
        VideoFrame,
        VideoFrameAck,
        MouseControl,
        RequestNotes,
        SketchData,
        OpenFavorite,
        StartVerbalQuestion,
        VoteSummary,
        VideoFeedChangeViewBox,
        OnScreenDisplayStatus,
        NumericCorrectAnswerInfo,
        RequestSelectClassZone,
        ByteArrayMessage,
        Advertisement,
        RequestClasses,
        Classes,
        AnswerDistributionReport,
        QuestionZoneViewState,
        QuestionTimer,
        StudentPerformanceReport,
        MixedResponsePadsDetected,
        UpdateResponsePadsPrompt,
        StatusBarViewState,
        PerformanceSummaryReport,
        ItemSummaryReport,
        RequestStatusBarUpdate,
        StudentDeviceConnection,
        MultiUserControlStatus,
        RemoteVideoQuality,
        Language,
        /// <summary>
        /// The explicit 53 follows Language at 50, leaving 51 and 52 unused. Later members count on
        /// from 53, so RequestDesktopInfoDeviceMessage ends up as 75.
        /// </summary>
        GeneralPurposeError = 53, // general error message
        GeneralPurposeErrorResult,
        StudentApplicationAdvertisement,
        DataUpdateDeviceMessage,
        SteamPunkAdvertisementDeviceMessage,
        SoftVoteMessage,
        OnStudentJoinDeviceMessage,
        StudentDisconnectDeviceMessage,
        StudentAllowReconnectDeviceMessage,
        BulkDataDeviceMessage,
        StudentConfirmedIdentityMessage,
        TeacherConfirmedStudentRejoinMessage,
        ShortAnswerCorrectAnswerInfo,
        StartConstructedResponseDeviceMessage,
        EndConstructedResponseDeviceMessage,
        MobileApplicationAnnotationDataDeviceMessage,
        ConstructedResponseClearAllAnnotationsDeviceMessage,
        ConstructedResponseTeacherAppRequestDesktopScreenCapture,
        LockStudentDeviceMessage,
        ShareStudentContentDeviceMessage,
        LockAllStudentDeviceMessage,
        EndClassDeviceMessage,
        RequestDesktopInfoDeviceMessage
    }
}
