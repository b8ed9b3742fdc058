using garviNo.Messaging;

namespace garviNo.Cornerstone.Messaging
{
    /// <summary>
    /// Classes that implement this interface can be used to send messages to the subject backend or another client
    /// </summary>
    public interface IMessageReceiver
    {
        /// <summary>
        /// Returns the reply message produced by the destination.
        /// </summary>
        IMessage SendMessage(IMessageDestination destination, IMessage message);
    }
}
