using System;

namespace garviNo.Cornerstone.Messaging
{
    /// <summary>
    /// Classes that implement this interface will routes messages to the gui and others with the sender
    /// </summary>
    public interface IMessageRouter
    {
        /// <summary>
        /// Synchronous; returns after every matching handler has run.
        /// </summary>
        void HandleMessage(IMessage message);
        void HandleAsyncMessage(IMessage message);
        void HandleMessage(IMessage message, object excludeHandler);
        /// <summary>
        /// Delivers only the latest message of each type once the interval in milliseconds has
        /// elapsed.
        /// </summary>
        void HandleScheduledMessage(IMessage message, int timerInterval);
        void AddHandler<T>(Action<T> handler);
        void RemoveHandler<T>(Action<T> handler);

        /// <summary>
        /// This is meant to handle windows message processing properly.
        /// </summary>
        Action<Action> MessageHandler { get; set; }
    }
}
