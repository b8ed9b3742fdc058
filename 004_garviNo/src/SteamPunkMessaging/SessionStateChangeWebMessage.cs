namespace SteamPunkMessaging
{
    /// <summary>
    /// Message that will be shared with web students via SignalR to indicate
    /// to start or stop (unjoin)
    /// </summary>
    public class SessionStateChangeWebMessage : WebMessage
    {
        /// <summary>
        /// Started is 0 and Ended is 1, so the order matters if the state travels as a number.
        /// </summary>
        public enum SessionState
        {
            Started,
            Ended
        };

        public SessionStateChangeWebMessage() { }

        public SessionState State { get; set; }

    }

}
