/*
 * Message wrapping a list of other messages; the parameterless constructor leaves Messages null
 * until it is set.
 */
using System.Collections.Generic;

namespace garviNo.Cornerstone.Messaging
{
    public class MessageContainerMessage : Message
    {
        public MessageContainerMessage()
        {
        }

        public MessageContainerMessage(List<IMessage> messages)
        {
            Messages = messages;
        }

        public List<IMessage> Messages { get; set; }
    }
}
