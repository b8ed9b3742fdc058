namespace SteamPunkMessaging
{

    /// <summary>
    /// Message that will be shared with web students via SignalR to indicate
    /// the success or failure of a join request
    /// </summary>
    public class ServiceResultWebMessage : WebMessage
    {

        /// <summary>
        /// Success is false by default, so a result counts as failure unless the sender sets it.
        /// </summary>
        public ServiceResultWebMessage()
        {
        }

        public bool Success { get; set; }
        public string Text { get; set; }
    }
}
