namespace garviNo.Cornerstone.Domain
{
    /// <summary>
    /// How a participant is identified when joining.
    /// </summary>
    public enum JoinStyle
    {
        StickerId,
        StudentId,
        DeviceId,
        // Names the Desktop code uses: the same styles under other names, then the pad-number and device-then-student styles.
        StickerID = StickerId,
        Hardware = StickerId,
        TextID = StudentId,
        SerialNumber = DeviceId,
        PadID = 3,
        DeviceStudentId = 4
    }
}
