using garviNo.Messaging;

namespace garviNo.Cornerstone.Messaging
{
    /// <summary>
    /// The destinations an IMessageReceiver sends to: the program's main window and its admin window.
    /// Each destination carries the window's name.
    /// </summary>
    public static class MessageTransceiver
    {
        public static readonly IMessageDestination MainDestination = new MessageDestination("Main");

        public static readonly IMessageDestination AdminDestination = new MessageDestination("Admin");
    }
}
