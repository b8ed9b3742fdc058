/*
 * Message carrying visibility, the current screenshot number and type, and how many screenshots
 * are available.
 */
namespace garviNo.Desktop.Messages
{
    using Cornerstone.Messaging;
    using Cornerstone.Domain.Entities;

    public class SetScreenshotViewMessage : Message
    {
        public bool IsVisible { get; set; }
        public int CurrentScreenshotNumber { get; set; }
        public int NumScreenshotsAvailable { get; set; }
        public LessonScreenshotType CurrentScreenshotType { get; set; }
    }
}
