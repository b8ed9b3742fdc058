namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Values the devices send in their messages.
    /// </summary>
    public static class Defines
    {
        /// <summary>
        /// SketchDataDeviceMessage.PenType of the sketch pen; any other pen type is the highlighter.
        /// </summary>
        public const byte PEN_TYPE_SKETCHPEN = 0;
    }
}
