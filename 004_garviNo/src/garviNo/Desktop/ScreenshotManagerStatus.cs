/*
 * Holds a screenshot's position, total count and type as one value, and wraps it in event
 * arguments so that status changes can be passed to handlers.
 */
using garviNo.Cornerstone.Domain.Entities;
using System;

namespace garviNo.Desktop
{
	public struct ScreenshotManagerStatus
	{
		public int CurrentScreenshotNumber;
		public int ScreenshotCount;
		public LessonScreenshotType ScreenshotType;

		/// <summary>
		/// Compares only the number and the count, so two statuses that differ just in
		/// ScreenshotType are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
            bool equals = false;
			if (obj is ScreenshotManagerStatus)
			{
                equals = (CurrentScreenshotNumber == ((ScreenshotManagerStatus)obj).CurrentScreenshotNumber) && (ScreenshotCount == ((ScreenshotManagerStatus)obj).ScreenshotCount);
			}
            return equals;
		}

        public override int GetHashCode()
        {
            // Screenshot 3 of 10 hashes to 300010. The type is left out, which matches Equals.
            return CurrentScreenshotNumber * 100000 + ScreenshotCount;
        }
    }

    public class ScreenshotManagerStatusChangedEventArgs : EventArgs
    {
        public ScreenshotManagerStatusChangedEventArgs(ScreenshotManagerStatus status)
        {
            CurrentStatus = status;
        }

        public ScreenshotManagerStatus CurrentStatus { get; set; }
    }
}
