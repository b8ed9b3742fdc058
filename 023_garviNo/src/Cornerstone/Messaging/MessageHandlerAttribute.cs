/*
 * Attribute marking a class with a message Type, fixed at construction and read back through
 * MessageType; only classes can carry it.
 */
using System;

namespace garviNo.Cornerstone.Messaging
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageHandlerAttribute : Attribute
    {
        private readonly Type messageType;

        public MessageHandlerAttribute(Type messageType)
        {
            this.messageType = messageType;
        }

        public Type MessageType
        {
            get { return messageType; }
        }
    }
}
