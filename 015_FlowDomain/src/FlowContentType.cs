namespace FlowDomain
{
    /// <summary>
    /// Kind of content a question holds; the default value is Unknown.
    /// </summary>
    public enum FlowContentType
    {
        Unknown,                //!< unknown
        Text,                   //!< Text.
        ImageURL,               //!< Image URL.
        VideoURL,               //!< Video URL.
        HTMLURL,                //!< HTML Content URL.
        YOUTUBEURL,             //!< YouTube URL.
        HTMLContent,            //!< HTML Content.
        /// <summary>
        /// Holds the image data inline instead of pointing to it.
        /// </summary>
        Image, //!< Embedded image; Base64 string.
        File,
        Applet,
        Question,
        ResourceSurvey,
        Screenshot
    }
}
