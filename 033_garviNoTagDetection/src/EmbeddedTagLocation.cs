namespace garviNo.TagDetection
{
    /// <summary>
    /// The valid tag locations.
    /// </summary>
    public enum EmbeddedTagLocation
    {
        /// <summary>
        /// Tag is written where the pixels were captured from.
        /// </summary>
        Overlay,

        /// <summary>
        /// Tag is written above the location pixels were captured from.
        /// </summary>
        PreAppend,

        /// <summary>
        /// Tag is written below the location pixels were captured from.
        /// </summary>
        PostAppend
    }
}
