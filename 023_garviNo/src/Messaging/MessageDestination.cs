namespace garviNo.Messaging
{
    /// <summary>
    /// A destination named by a string, such as the window of the program a message is for.
    /// </summary>
    public class MessageDestination : IMessageDestination
    {
        public MessageDestination(string name)
        {
            Destination = name;
        }

        public object Destination { get; private set; }

        public override string ToString()
        {
            return (string)Destination;
        }
    }
}
