/*
 * Maps the five lesson screenshot members one to one between entity and DTO in both directions,
 * each time after the base class has copied the shared members. This class reads no session state
 * and translates no nested objects.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class LessonScreenshotTranslator : EntityTranslator<ILessonScreenshot, ILessonScreenshotRepository, LessonScreenshotDTO>, ILessonScreenshotTranslator
    {
        protected override void AssignValuesFromEntity(ILessonScreenshot entity, LessonScreenshotDTO dto)
        {
            base.AssignValuesFromEntity(entity, dto);

            dto.Order = entity.Order;
            dto.BackgroundImageId = entity.BackgroundImageId;
            dto.FullImageId = entity.FullImageId;
            dto.ThumbImageId = entity.ThumbImageId;
            dto.ScreenshotType = entity.ScreenshotType;
        }

        /// <summary>
        /// Mirrors AssignValuesFromEntity member for member, so a field added to one direction must
        /// be added to the other for a round trip to keep it.
        /// </summary>
        protected override void AssignValuesToEntity(LessonScreenshotDTO dto, ILessonScreenshot entity)
        {
            base.AssignValuesToEntity(dto, entity);

            entity.Order = dto.Order;
            entity.BackgroundImageId = dto.BackgroundImageId;
            entity.FullImageId = dto.FullImageId;
            entity.ThumbImageId = dto.ThumbImageId;
            entity.ScreenshotType = dto.ScreenshotType;
        }
    }
}
