/*
 * Acts as a vPad in tests. It connects to the relay as padId, keeps every message it receives in
 * Received, and posts messages addressed to masterId.
 */
using System.Collections.Generic;
using AlraNia;

namespace Tests.Flow
{
    /// <summary>A vPad played through the project's own A2A client: it joins Flow's session on the relay.</summary>
    public sealed class ClassroomVPad
    {
        public readonly A2ASession Session = new A2ASession("FREE_TEST");
        public readonly List<A2AMessageInfo> Received = new List<A2AMessageInfo>();
        private readonly string masterId;

        public ClassroomVPad(string relayUrl, string flowSessionId, string masterId, string padId)
        {
            this.masterId = masterId;
            System.Uri relay = new System.Uri(relayUrl);
            Session._server = relay.Host;
            Session._port = relay.Port;
            Session._base = relay.AbsolutePath.Trim('/');
            // Subscribed before connect, so no early message is missed. The lock is the same one
            // Last takes, so appending and searching don't overlap.
            Session.MessageReceived += m => { lock (Received) Received.Add(m); };
            Session.connect(flowSessionId, new A2AUserInfo { userId = padId, userCommonName = padId, userType = "0" });
            Session.startCheckingMessages();
        }

        public A2AMessageInfo Last(string type)
        {
            lock (Received)
            {
                // Returns the latest message of that type, or null when none has arrived.
                return Received.FindLast(m => m.messageType == type);
            }
        }

        public void Send(string type, string content)
        {
            Session.postMessage(masterId, type, content);
        }
    }
}
