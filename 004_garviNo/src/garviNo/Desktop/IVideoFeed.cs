namespace garviNo.Desktop
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Captures frames from Source and passes them to registered handlers.
    /// </summary>
    public interface IVideoFeed
    {
        void Start();
        void Stop();

        IVideoFeedSource Source { get; set; }

        /// <summary>
        /// Request that the video feed pass captured frames to a delegate
        /// <para>Note: this will request a full screenshot even if not manually framing</para>
        /// </summary>
        void RegisterFrameHandler(Action<Bitmap> handler);
        /// <summary>
        /// The handler passed must be the same delegate instance that was registered.
        /// </summary>
        void UnregisterFrameHandler(Action<Bitmap> handler);

        int NumberOfHandlers { get; }

        void AddManualFrame(Rectangle rect);

        /// <summary>
        /// Set manual framing on or off
        /// <para>Note: when on, registered handlers will only get partial frames</para>
        /// </summary>
        bool IsManual { get; set; }
    }
}
