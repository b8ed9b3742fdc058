namespace garviNo.TagDetection
{
    using System;
    using System.Collections.Generic;

    using garviNo.TagBase;

    /// <summary>
    /// A screen scanner.
    /// </summary>
    public interface IScreenScanner
    {
        /// <summary>
        /// Something happened in the automatic scanning loop.
        /// </summary>
        event EventHandler<ScanCompleteEventArgs> ScanComplete;

        /// <summary>
        /// Tag(s) were found on the screen.
        /// </summary>
        event EventHandler<ScanCompleteEventArgs> TagsFound;

        /// <summary>
        /// Scanning has stopped so no more tags will be found.
        /// </summary>
        event EventHandler<EventArgs> ScanStopped;

        /// <summary>
        /// Begins scanning the specified screen.
        /// </summary>
        /// <param name="screenIndex">
        /// The screen to observe.
        /// </param>
        void BeginScanning(int screenIndex);

        /// <summary>
        /// Begins scanning the specified screens.
        /// </summary>
        /// <param name="screenIndices">
        /// The screens to observe.
        /// </param>
        void BeginScanning(int[] screenIndices);

        /// <summary>
        /// Begins scanning all available screens.
        /// </summary>
        void BeginScanning();

        /// <summary>
        /// Gets or sets a value indicating whether tag scanning should stop once one tag is found.
        /// </summary>
        /// <value>
        /// True if finding single tag only, false if not.
        /// </value>
        bool FindSingleTagOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this object is scanning.
        /// </summary>
        /// <value>
        /// True if this object is scanning, false if not.
        /// </value>
        bool IsScanning { get; set; }

        /// <summary>
        /// Gets the screen indices that are being automatically observed.
        /// </summary>
        int[] ObservedScreenIndices { get; }

        /// <summary>
        /// Gets or sets the pause interval in milliseconds.
        /// </summary>
        /// <value>
        /// The pause interval in milliseconds.
        /// </value>
        int PauseIntervalInMilliseconds { get; set; }

        /// <summary>
        /// Scans the screen specified by its index.
        /// </summary>
        /// <param name="screenIndex">
        /// The screen to scan.
        /// </param>
        /// <returns>
        /// An array of tag info.
        /// </returns>
        TagInfo[] ScanOnce(int screenIndex);

        /// <summary>
        /// Scans the screens specified by the given indices.
        /// </summary>
        /// <param name="screenIndices">
        /// The screens to scan.
        /// </param>
        /// <returns>
        /// An array of tag info.
        /// </returns>
        TagInfo[] ScanOnce(int[] screenIndices);

        /// <summary>
        /// Scans the screens specified by the given indices.
        /// </summary>
        /// <param name="screenIndices">
        /// The screens to scan.
        /// </param>
        /// <returns>
        /// An array of tag info.
        /// </returns>
        TagInfo[] ScanOnce(List<int> screenIndices);

        /// <summary>
        /// Stops the current automatic scanning loop.
        /// </summary>
        void StopScanning();
    }
}
