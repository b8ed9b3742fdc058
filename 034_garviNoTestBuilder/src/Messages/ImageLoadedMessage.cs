namespace garviNo.TestBuilder.Messages
{
    using garviNo.Cornerstone.Messaging;

    /// <summary>
    /// Indicates that selected resource has been loaded
    /// </summary>
    public class ImageLoadedMessage : Message
    {
        /// <summary>
        /// Carries the path of the resource that was loaded.
        /// </summary>
        public ImageLoadedMessage(string resource)
        {
            this.resourcePath = resource;
        }

        public string resourcePath;
    }
}
