/*
 * Maps IResponseChoice to and from ResponseChoiceDTO for the generic EntityTranslator;
 * QuestionTranslator calls it once per choice when translating a question. Fields are copied
 * straight across with no null checks, so both arguments must be non-null.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class ResponseChoiceTranslator : EntityTranslator<IResponseChoice, IResponseChoiceRepository, ResponseChoiceDTO>, IResponseChoiceTranslator
    {
        protected override void AssignValuesFromEntity(IResponseChoice entity, ResponseChoiceDTO dto)
        {
            base.AssignValuesFromEntity(entity, dto);

            dto.Id = entity.Id;
            dto.Stem = entity.Stem;
            dto.CreditValue = entity.CreditValue;
            dto.Order = entity.Order;
            dto.SequenceOrder = entity.SequenceOrder;
            dto.MarginOfError = entity.MarginOfError;
            dto.ResponseIdentifier = entity.ResponseIdentifier;
            dto.GradeFormat = entity.GradeFormat;
        }
        protected override void AssignValuesToEntity(ResponseChoiceDTO dto, IResponseChoice entity)
        {
            base.AssignValuesToEntity(dto, entity);

            // The id comes from the DTO, so the entity carries the identity the caller sent.
            entity.Id = dto.Id;
            entity.CreditValue = dto.CreditValue;
            entity.Stem = dto.Stem;
            entity.Order = dto.Order;
            entity.SequenceOrder = dto.SequenceOrder;
            entity.MarginOfError = dto.MarginOfError;
            entity.GradeFormat = dto.GradeFormat;
        }
     }
}
