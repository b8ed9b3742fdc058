using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Translates LessonScreenshot entities to and from their DTOs.
    /// </summary>
    public interface ILessonScreenshotTranslator : IEntityTranslator<ILessonScreenshot, LessonScreenshotDTO> {
    }
}
