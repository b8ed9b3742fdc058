namespace SteamPunkMessaging
{
    public class ClearAllAnnotationsWebMessage : WebMessage
    {

        /// <summary>
        /// PadId and ConnectionId both name the target student; either may be the one used to find
        /// them.
        /// </summary>
        public ClearAllAnnotationsWebMessage() { }

        /// <summary>
        /// PadId representing which student should have their annotations cleared
        /// </summary>
        public int PadId { get; set; }

        /// <summary>
        /// ConnectionId representing which student should have their annotations cleared
        /// </summary>
        public string ConnectionId { get; set; }

    }
}
