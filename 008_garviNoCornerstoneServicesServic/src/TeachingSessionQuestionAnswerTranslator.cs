/*
 * Copies an answer option's three fields between entity and DTO in both directions, on top of the
 * base translator's common mapping.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeachingSessionQuestionAnswerTranslator : EntityTranslator<ITeachingSessionQuestionAnswer, ITeachingSessionQuestionAnswerRepository, TeachingSessionQuestionAnswerDTO>, ITeachingSessionQuestionAnswerTranslator
    {
        protected override void AssignValuesFromEntity(ITeachingSessionQuestionAnswer entity, TeachingSessionQuestionAnswerDTO dto)
        {
            // A null entity leaves the DTO untouched, base fields included, and the method returns
            // without error.
            if (entity != null)
            {
                base.AssignValuesFromEntity(entity, dto);

                dto.Answer = entity.Answer;
                dto.DisplayValue = entity.DisplayValue;
                dto.IsCorrect = entity.IsCorrect;
            }
        }

        protected override void AssignValuesToEntity(TeachingSessionQuestionAnswerDTO dto, ITeachingSessionQuestionAnswer entity)
        {
            // The same guard applies in this direction: a null DTO leaves the entity's current
            // values in place.
            if (dto != null)
            {
                base.AssignValuesToEntity(dto, entity);

                entity.Answer = dto.Answer;
                entity.DisplayValue = dto.DisplayValue;
                entity.IsCorrect = dto.IsCorrect;
            }
        }
    }
}
