/*
 * Holds application preferences for joining, stickers, handset feedback, video quality and rejoin
 * prompts.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IPreferences : DomainLibrary.IEntity, INotifyPropertyChanged
    {
        JoinStyle JoinStyle { get; set; }

        int StartingStickerId { get; set; }

        bool ShowCorrectIncorrectOnHandset { get; set; }

        /// <summary>
        /// Takes a course, so the sticker id it returns may depend on that course.
        /// </summary>
        int GetNextStickerIdForCourse(ICourse course);
        
        int RemoteVideoQualityLevel { get; set; }

        bool PromptTeacherOnStudentRejoin { get; set; }
    }
}
