namespace SteamPunkMessaging
{
    /// <summary>
    /// Message that will be shared with web students via SignalR and clickers
    /// Indicates to disconnect student connection on the server and all forwarding and desktop clients
    /// </summary>
    public class UnjoinWebMessage : WebMessage
    {

        /// <summary>
        /// Identifies the student by session code, connection, student id and pad, so whoever
        /// handles it can match on any of these.
        /// </summary>
        public UnjoinWebMessage() { }
        /// <summary>
        /// Encapsulates what was input into the SessionCode text box
        /// </summary>
        public string SessionCode { get; set; }

        /// <summary>
        /// Asp.Net signalR's identifier in the browser of the session. http://stackoverflow.com/questions/10679706/confused-connectionid-connid-and-connectiontoken
        /// </summary>
        public string ConnectionId { get; set; }

        /// <summary>
        /// The StudentId from the Student database table. We should look up the Student, and thereby the Teacher database table to join.
        /// </summary>
        public string StudentId { get; set; }

        /// <summary>
        /// An int indicated which pad number this student connection is associated with (arbitrary established upon session creation)
        /// </summary>
        public int PadId { get; set; }
    }
}
