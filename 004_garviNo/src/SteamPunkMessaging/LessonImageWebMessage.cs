namespace SteamPunkMessaging
{
    /// <summary>
    /// Message that will be shared with web students via SignalR and clickers
    /// to notify that we have a custom active "Page" (image) to show.
    /// </summary>
    public class LessonImageWebMessage : WebMessage
    {

        public LessonImageWebMessage()
        {
            // Persistent, so a client that connects later still receives the last page shown.
            this.IsPersistentState = true;
        }

        /// <summary>
        /// An UrlEncoded Base64 string of the image pixels
        /// </summary>
        public string ImageBase64 { get; set; }

        /// <summary>
        /// Width and Height describe the image carried in ImageBase64.
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

    }
}
