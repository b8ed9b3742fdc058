namespace SteamPunkMessaging
{
    /// <summary>
    /// Message that will be shared with web students via SignalR and clickers.
    /// Indicates that we have a registered JS handler that connection Id wants 
    /// to send commands.
    /// </summary>
    public class AutomationWebMessage : WebMessage
    {

        /// <summary>
        /// Carries the name of a ready JS handler together with the command and the connection that
        /// sends it.
        /// </summary>
        public AutomationWebMessage() { }

        public string HandlerReadyName { get; set; }

        public string Command { get; set; }

        public string ConnectionId { get; set; }
    }
}
