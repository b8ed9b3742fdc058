namespace garviNo.Cornerstone.Messaging
{
    /// <summary>
    /// Marks a message that MessageSerializer sends as protobuf (base64) instead of XML.
    /// </summary>
    public interface IProtoBufSerialization
    {
    }
}
