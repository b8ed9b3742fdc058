namespace SteamPunkMessaging
{

    /// <summary>
    /// Message that will be shared with web students via SignalR and clickers
    /// Indicates that we requested to join a session using session code and student id
    /// </summary>
    public class JoinWebMessage : WebMessage
    {

        public JoinWebMessage() { }

        public string StudentId { get; set; }

        public string SessionCode { get; set; }

        public string Locale { get; set; }

        public bool IsJoined { get; set; }

        public string ConnectionId { get; set; }

        /// <summary>
        /// Omits IsJoined and ConnectionId, so two joins that differ only in those fields log the
        /// same.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Join StudentId={0} SessionCode={1} Locale={2}", this.StudentId, this.SessionCode, this.Locale);
        }
    }

    /// <summary>
    /// Reply to a join request; Text defaults to "Joined" and Success stays false until set.
    /// </summary>
    public class JoinResultWebMessage : ServiceResultWebMessage
    {
        public JoinResultWebMessage()
        {
            this.Text = "Joined";
        }
        public string ClassName { get; set; }
        public string ConnectionId { get; set; }
        public string StudentName { get; set; }
        public int PadId { get; set; }
    }

}
