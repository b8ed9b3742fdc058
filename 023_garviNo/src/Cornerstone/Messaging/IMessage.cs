namespace garviNo.Cornerstone.Messaging
{
    /// <summary>
    /// Message base type that every message must extend
    /// </summary>
    public interface IMessage {
        /// <summary>
        /// This message will be shown when the processing of the message takes a while (i.e. score for a cow)
        /// </summary>
        string BusyText { get; set; } // NOTE: this can be serialized
        /// <summary>
        /// Defaults to -1 in Message.
        /// </summary>
        int Source { get; set; }
    }
}
