/*
 * Holds a per-student outbox. Any thread can queue messages with SendMessage. The student's
 * polling request takes everything queued at once through PopOutboundMessages. Every access to the
 * list is made under a lock on the list itself.
 */
using System.Collections.Generic;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
    public class SelfHostStudent
    {
        private string connectionId;
        private readonly List<WebMessage> outboundMessages = new List<WebMessage>();

        public SelfHostStudent(string connectionId)
        {
            this.connectionId = connectionId;
        }

        public string ConnectionId
        {
            get { return connectionId; }
        }

        public void SendMessage(WebMessage msg)
        {
            lock (outboundMessages)
            {
                outboundMessages.Add(msg);
            }
        }

        /// <summary>
        /// Returns null when nothing is queued; otherwise returns a copy of every pending message
        /// in send order and leaves the queue empty. A message added between the two locks is
        /// simply included in the copy.
        /// </summary>
        public List<WebMessage> PopOutboundMessages()
        {
            List<WebMessage> msgs = null;

            bool needsMessages = false;
            lock (outboundMessages)
            {
                needsMessages = outboundMessages.Count > 0;
            }

            if (needsMessages)
            {
                lock (outboundMessages)
                {
                    msgs = new List<WebMessage>(outboundMessages);
                    outboundMessages.Clear();
                }
            }

            return msgs;
        }
    }
}
