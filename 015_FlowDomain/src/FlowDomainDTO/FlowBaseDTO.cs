namespace FlowDomainDTO
{
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Base of the Flow DTOs: a DTO is written as UTF-8 XML by the XmlSerializer of its own type
    /// (the format of .fll test files and of the homework server messages) and read back the same
    /// way.
    /// </summary>
    public abstract class FlowBaseDTO
    {
        /// <summary>
        /// The text starts with the declaration &lt;?xml version="1.0" encoding="utf-8"?&gt;.
        /// </summary>
        public string ToXML(object dto)
        {
            return Encoding.UTF8.GetString(ToXMLMemoryStream(dto).ToArray());
        }

        /// <summary>
        /// UTF-8 bytes without a byte order mark, positioned at the start.
        /// </summary>
        public MemoryStream ToXMLMemoryStream(object dto)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                new XmlSerializer(dto.GetType()).Serialize(writer, dto);
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Throws InvalidOperationException when the text is not the XML of a T.
        /// </summary>
        public static T XMLToFlowEntity<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Reads from the stream's start.
        /// </summary>
        public static T MemoryStreamToFlowEntity<T>(MemoryStream stream)
        {
            stream.Position = 0;
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
