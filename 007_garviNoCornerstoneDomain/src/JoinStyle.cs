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
        // Used by the Desktop code; no member above means the same.
        DeviceStudentId = 4
    }
}
