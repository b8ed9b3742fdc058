/*
 * Turns messages into single-line strings made of a type name, a colon and a payload, and turns
 * them back. IProtoBufSerialization messages get a Base64 protobuf payload, and all others get
 * XmlSerializer XML. Reading back resolves the type name only in assemblies registered through
 * AddMessagingAssembly, so a type must be registered first. Failures are logged and give an empty
 * string or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using ProtoBuf;
using ProtoBuf.Meta;

namespace garviNo.Cornerstone.Messaging
{
    public class MessageSerializer
    {
        private MessageSerializer()
        {
        }

        /// <summary>
        /// Assemblies are searched in registration order when a type name is resolved, and the
        /// first one containing the type wins.
        /// </summary>
        private static readonly List<Assembly> messagingAssemblies = new List<Assembly>();
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(MessageSerializer));

        public static void AddMessagingAssembly(Assembly assembly)
        {
            // The lock plus the Contains check keeps each assembly in the list once, even with
            // concurrent registrations.
            lock (messagingAssemblies)
            {
                if (!messagingAssemblies.Contains(assembly))
                {
                    messagingAssemblies.Add(assembly);
                }
            }
        }

        private static string ProtoSerializeMessage(IMessage message)
        {
            using (MemoryStream x = new MemoryStream())
            {
                Serializer.Serialize(x, message);
                x.Position = 0;
                // Type.ToString yields the full type name, the same form Assembly.GetType expects
                // when reading it back.
                return message.GetType() + ":" + Convert.ToBase64String(x.ToArray());
            }
        }

        public static string SerializeMessage(IMessage message)
        {
            try
            {
                // DeserializeMessage checks this same interface on the resolved type to pick the
                // matching reader.
                if (message is IProtoBufSerialization)
                {
                    return ProtoSerializeMessage(message);
                }

                var serializer = new XmlSerializer(message.GetType());

                var strWriter = new StringBuilder();
                var xmlWriter = System.Xml.XmlWriter.Create(strWriter);
                serializer.Serialize(xmlWriter, message);
                string serializedMessage = message.GetType() + ":" + strWriter;
                // Line breaks become spaces so the whole message stays on one line.
                serializedMessage = serializedMessage.Replace("\r\n", " ");
                serializedMessage = serializedMessage.Replace("\n", " ");
                return serializedMessage;
            }
            catch (Exception e)
            {
                log.Error("Failed to serialize message of type " + message.GetType(), e);
                // An empty result has no colon, so DeserializeMessage returns null for it.
                return String.Empty;
            }
        }

        public static IMessage BuildMessageContainerMessage(List<IMessage> messages)
        {
            return new MessageContainerMessage(messages);
        }

        public static IMessage DeserializeMessage(string serializedMessage)
        {
            IMessage output = null;

            // The first colon splits type from payload, so colons inside the XML, such as
            // namespace prefixes, stay in the payload. No colon, or a leading one, gives null.
            var index = serializedMessage.IndexOf(":");
            if (index > 0)
            {
                var type = serializedMessage.Substring(0, index);
                Type msgType = null;
                for (int i = 0; i < messagingAssemblies.Count && msgType == null; i++)
                {
                    msgType = messagingAssemblies[i].GetType(type);
                }

                if (msgType == null)
                {
                    log.Error("Failed to find Type for message [" + serializedMessage + "]");
                }

                // With no type found, IsAssignableFrom returns false, and the XmlSerializer
                // constructor below throws on null, which the catch logs before null is returned.
                if (typeof (IProtoBufSerialization).IsAssignableFrom(msgType))
                {
                    using (MemoryStream y = new MemoryStream(Convert.FromBase64String(serializedMessage.Substring(index + 1))))
                    {
                        output = (IMessage)RuntimeTypeModel.Default.Deserialize(y, null, msgType);
                    }
                    if (serializedMessage.Length > 1000)
                    {
                        GC.Collect();
                    }

                    return output;
                }

                try
                {
                    XmlSerializer serializer = new XmlSerializer(msgType);
                    // DTDs are refused and no external resources are resolved, so a payload with a
                    // DTD throws, is logged, and yields null.
                    var readerSettings = new System.Xml.XmlReaderSettings
                    {
                        DtdProcessing = System.Xml.DtdProcessing.Prohibit,
                        XmlResolver = null
                    };
                    using (var xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(serializedMessage.Substring(index + 1)), readerSettings))
                    {
                        output = (IMessage) serializer.Deserialize(xmlReader);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Failed to deserialize message [" + serializedMessage + "]", e);
                }
            }

            return output;
        }
    }
}
