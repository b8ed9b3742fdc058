using log4net;
using System.Collections.Generic;

namespace SteamPunkMessaging
{

    /// <summary>
    /// An abstract WebMessage to be sent to forward background or students via SignalR. The JSON
    /// serializer reads the concrete message from its "__type" only for runtime-serializable types.
    /// </summary>
    public abstract class WebMessage : ServiceStack.Text.IRuntimeSerializable
    {

        /// <summary>
        /// Creates a generic WebMessage
        /// </summary>
        public WebMessage() { }


        /// <summary>
        /// Bool indicating whether the message should be persistent. When a client connects we save the state of the last persistent message and 
        /// send it to the client.
        /// </summary>
        public bool IsPersistentState { get; set; }

        /// <summary>
        /// The persistent state should only contain one message of a given type. This means we have to be able to identify what other types of messages supercede this message. 
        /// E.g. you can't have a true/false and short response question at the same time so the messages are exclusive.
        /// </summary>
        /// <returns>An object to iterate on</returns>
        public virtual IEnumerable<System.Type> GetSupercedingMessageTypes()
        {
            // The default yields a single null rather than an empty sequence, so callers get one
            // null element for message types that do not override this.
            yield return null;
        }
    }

}
