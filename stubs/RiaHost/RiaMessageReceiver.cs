// Stand-in for the rich UI pages the Desktop shows in its main and admin windows (a renderer that is not
// part of this source). The program sends them messages through IMessageReceiver; this keeps each message
// under the window it was sent to, renders nothing and sends no reply.
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using garviNo.Messaging;

namespace RiaHost
{
    public class RiaMessageReceiver : IMessageReceiver
    {
        private readonly Dictionary<string, List<IMessage>> received = new Dictionary<string, List<IMessage>>();

        public IMessage SendMessage(IMessageDestination destination, IMessage message)
        {
            lock (received)
            {
                string window = destination.ToString();
                if (!received.ContainsKey(window))
                {
                    received[window] = new List<IMessage>();
                }
                received[window].Add(message);
            }
            return null;
        }

        /// <summary>The messages sent to the window so far, oldest first.</summary>
        public List<IMessage> Received(string window)
        {
            lock (received)
            {
                return received.ContainsKey(window) ? new List<IMessage>(received[window]) : new List<IMessage>();
            }
        }
    }
}
