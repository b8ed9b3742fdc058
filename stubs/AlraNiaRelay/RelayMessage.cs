// Stand-in for the AlraNia relay server: one message posted into a session.
namespace AlraNiaRelay
{
    public class RelayMessage
    {
        public long Id;
        public string SourceUserId;
        /// <summary>Destination user id; null for a broadcast to every other user of the session.</summary>
        public string DestinationUserId;
        public string Type;
        public string Content;
        public string UserMessageId;

        public bool IsFor(RelayUser user)
        {
            return DestinationUserId == null ? SourceUserId != user.Id : DestinationUserId == user.Id;
        }
    }
}
