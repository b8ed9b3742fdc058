/*
 * Members take implicit values 0 to 6, from Manual through PublicNote.
 */
namespace garviNo.Cornerstone.Domain.Entities
{
    public enum LessonScreenshotType
    {
        Manual,
        VerbalQuestion,
        TaggedQuestion,
        ExamViewQuestion,
        MultiUserOrConstructedResponse,
        PrivateNote,
        PublicNote
    }
}
