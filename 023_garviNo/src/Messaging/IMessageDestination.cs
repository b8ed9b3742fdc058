namespace garviNo.Messaging
{
    /// <summary>
    /// A class that implements IMessageReceiver can send messages to implementions of this type
    /// </summary>
    public interface IMessageDestination
    {
        /// <summary>
        /// Opaque target object that the receiver interprets.
        /// </summary>
        object Destination { get; }
    }
}
