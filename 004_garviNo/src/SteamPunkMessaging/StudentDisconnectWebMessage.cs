namespace SteamPunkMessaging
{

    /// <summary>
    /// Message that will be shared with forward background via SignalR to indicate a student has disconnected because they have been deleted by teacher
    /// </summary>
    public class StudentDisconnectWebMessage : WebMessage
    {
        public StudentDisconnectWebMessage() { }
        /// <summary>
        /// Tells us which student is being disconnected
        /// </summary>
        public int PadId { get; set; }

        /// <summary>
        /// Enumeration representing why student is disconnected. 0 is delete; 1 is reset; 2 is school lock
        /// </summary>
        public int Reason { get; set; }
    }
}
