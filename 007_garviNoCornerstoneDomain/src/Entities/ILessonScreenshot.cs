/*
 * Describes a captured lesson screen: its place in a teaching session, its original pixel size,
 * its kind, and Guid references to three stored images of it.
 */
using System;
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface ILessonScreenshot : DomainLibrary.IEntity, INotifyPropertyChanged
    {
        int Order { get; set; }
        int OriginalWidth { get; set; }
        int OriginalHeight { get; set; }
        LessonScreenshotType ScreenshotType { get; set; }
        Guid BackgroundImageId { get; set; }
        Guid FullImageId { get; set; }
        Guid ThumbImageId { get; set; }
        ITeachingSession TeachingSession { get; set; }

    }
}
