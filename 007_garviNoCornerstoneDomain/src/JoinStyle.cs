namespace garviNo.Cornerstone.Domain
{
    /// <summary>
    /// How a participant is identified when joining.
    /// </summary>
    public enum JoinStyle
    {
        StickerId,
        StudentId,
        DeviceId
    }
}
