/*
 * Holds a message waiting to be sent to a user, with retry bookkeeping; lastTry and tryCount start
 * at their defaults, DateTime.MinValue and zero.
 */
using System;

namespace AlraNia
{
    public class A2AQueuedMesssage
    {
        public DateTime lastTry;
        public A2ABaseMessage message;
        public string messageId;
        public int tryCount;
        public string userId;

        public A2AQueuedMesssage(string userId, string messageId, A2ABaseMessage message)
        {
            this.userId = userId;
            this.messageId = messageId;
            this.message = message;
        }
    }
}
