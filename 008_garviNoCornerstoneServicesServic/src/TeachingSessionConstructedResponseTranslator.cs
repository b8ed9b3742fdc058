/*
 * Maps the constructed response entity and DTO. The generic TeachingSessionResponseTranslator
 * copies the shared response fields first, then the annotation metadata Guid and full image Guid
 * are copied on top. No null checks are made, so both arguments must be non-null.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeachingSessionConstructedResponseTranslator : TeachingSessionResponseTranslator<ITeachingSessionConstructedResponse, ITeachingSessionConstructedResponseRepository, TeachingSessionConstructedResponseDTO>, ITeachingSessionConstructedResponseTranslator
    {
        protected override void AssignValuesFromEntity(ITeachingSessionConstructedResponse entity, TeachingSessionConstructedResponseDTO dto)
        {
            base.AssignValuesFromEntity(entity, dto);
            dto.AnnotationMetaDataGuid = entity.AnnotationMetaDataGuid;
            dto.FullImageId = entity.FullImageId;
        }

        protected override void AssignValuesToEntity(TeachingSessionConstructedResponseDTO dto, ITeachingSessionConstructedResponse entity)
        {
            base.AssignValuesToEntity(dto, entity);
            entity.AnnotationMetaDataGuid = dto.AnnotationMetaDataGuid;
            entity.FullImageId = dto.FullImageId;
        }
    }
}
