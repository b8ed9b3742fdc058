// Stand-in for the AlraNia relay server: one connected client of a session.
using System;
using System.Collections.Generic;

namespace AlraNiaRelay
{
    public class RelayUser
    {
        public string Id;
        public string CommonName;
        public string Type;
        public string Token;
        public DateTime LastSeen = DateTime.Now;
        /// <summary>The session's last message id when this user joined; it gets no message stored before.</summary>
        public long JoinedAfter;

        /// <summary>Join events of other users not yet reported to this user, with their status.</summary>
        public readonly List<KeyValuePair<RelayUser, string>> PendingEvents = new List<KeyValuePair<RelayUser, string>>();
    }
}
