/*
 * Declares screenshot navigation by next, previous or order number, and capture by
 * LessonScreenshotType, optionally tied to an ITeachingSessionQuestion. A constructed response is
 * captured from a background bitmap plus annotation meta commands. Read-only properties expose the
 * current screenshot's id, order, size and type, and ScreenshotManagerStatusChanged reports status
 * changes.
 */
namespace garviNo.Desktop
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Cornerstone.Configuration;
    using Cornerstone.Domain.Entities;
    using Cornerstone.Utility;

    public interface IScreenshotManager
    {
        event EventHandler<ScreenshotManagerStatusChangedEventArgs> ScreenshotManagerStatusChanged;
        Guid CurrentBackgroundImageId { get; }
        int CurrentScreenshotOrder { get; }
        int CurrentScreenshotWidth { get; }
        int CurrentScreenshotHeight { get; }
        LessonScreenshotType CurrentScreenshotType { get; }
        void NextScreenshot();
        void PreviousScreenshot();
        void GoToScreenshot(int order);
        bool CaptureScreenshot(LessonScreenshotType lessonScreenshotType);
        bool CaptureScreenshot(LessonScreenshotType lessonScreenshotType, ITeachingSessionQuestion sessionQuestion);
        bool CaptureConstructedResponse(Bitmap background, IList<IAnnotationMetaCommand> annotationMetaData, ITeachingSessionQuestion sessionQuestion);
        void ActivateScreenshot();
        int TotalScreenshots { get; }
        void SaveCurrentScreenshot();
        Bitmap CaptureScreenBitmap();
        ScreenshotManagerStatus GetStatus();
        /// <summary>
        /// SaveMetaCommands names its target screenshot explicitly, while LoadMetaCommands takes no
        /// argument and returns a list.
        /// </summary>
        void SaveMetaCommands(ILessonScreenshot screenshot, IList<IAnnotationMetaCommand> metasToSave);
        IList<IAnnotationMetaCommand> LoadMetaCommands();
    }
}
