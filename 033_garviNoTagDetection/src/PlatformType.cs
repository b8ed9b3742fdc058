namespace garviNo.TagDetection
{
    /// <summary>
    /// The currently supported Platform types.
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// Windows OS
        /// </summary>
        Windows, 

        /// <summary>
        /// OS X
        /// </summary>
        Mac, 

        /// <summary>
        /// Unix OS
        /// </summary>
        Unix
    }
}
