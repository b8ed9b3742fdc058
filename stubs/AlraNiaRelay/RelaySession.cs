// Stand-in for the AlraNia relay server: one session (service id and session id) and its users and messages.
using System.Collections.Generic;

namespace AlraNiaRelay
{
    public class RelaySession
    {
        public string ServiceId;
        public string SessionId;
        /// <summary>Last state a client set through UpdateSessionState (e.g. CLOSED).</summary>
        public string State = string.Empty;
        public readonly List<RelayUser> Users = new List<RelayUser>();
        public readonly List<RelayMessage> Messages = new List<RelayMessage>();
        public long LastMessageId;
    }
}
