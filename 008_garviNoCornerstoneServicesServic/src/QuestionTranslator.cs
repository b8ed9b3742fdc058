/*
 * Converts between the IQuestion entity and QuestionDTO in both directions through the two
 * overrides that the generic EntityTranslator calls. Scalar fields are copied one to one. The
 * nested standard and each response choice go to their own translators, resolved from the
 * application container, so a question travels with its standard and choices in one DTO graph. On
 * the way back, the choices are rebuilt and linked to the question entity.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class QuestionTranslator : EntityTranslator<IQuestion, IQuestionRepository, QuestionDTO>, IQuestionTranslator
    {
        public QuestionTranslator()
        {
        }
        protected override void AssignValuesFromEntity(IQuestion entity, QuestionDTO dto)
        {
            base.AssignValuesFromEntity(entity, dto);

            dto.Id = entity.Id;
            dto.Stem = entity.Stem;
            dto.IsIncluded = entity.IsIncluded;
            dto.Order = entity.Order;
            dto.SnapshotImageFilename = entity.SnapshotImageFilename;
            dto.TagId = entity.TagId;
            dto.Description = entity.Description;
            dto.AnswerFormat = entity.AnswerFormat;
            dto.StandardId = entity.StandardId;
            dto.QuestionKind = entity.QuestionKind;
            dto.Topic = entity.Topic;
            dto.Difficulty = entity.Difficulty;
            dto.LearningObjective = entity.LearningObjective;
            dto.MultiMediaLink = entity.MultiMediaLink;

            // With no standard, dto.Standard stays null; otherwise the standard translator's
            // StoreEntity builds the nested StandardDTO.
            if (entity.Standard != null)
            {
                dto.Standard = ApplicationContainer.Instance.ResolveConcrete<IStandardTranslator>().StoreEntity(
                    entity.Standard);
            }
            if (entity.ResponseChoices != null)
            {
                // Makes one StoreEntity call per choice, appending to the list the DTO constructor
                // created in the entity's enumeration order.
                foreach (var responseChoice in entity.ResponseChoices)
                {
                    dto.ResponseChoices.Add(ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceTranslator>().StoreEntity(responseChoice));
                }
            }
            dto.QuestionType = entity.QuestionType;
        }
        protected override void AssignValuesToEntity(QuestionDTO dto, IQuestion entity)
        {
            base.AssignValuesToEntity(dto, entity);

            entity.Id = dto.Id;
            entity.Stem = dto.Stem;
            entity.QuestionType = dto.QuestionType;
            entity.QuestionKind = dto.QuestionKind;
            entity.IsIncluded = dto.IsIncluded;
            entity.Order = dto.Order;
            entity.SnapshotImageFilename = dto.SnapshotImageFilename;
            entity.TagId = dto.TagId;
            entity.Description = dto.Description;
            entity.AnswerFormat = dto.AnswerFormat;
            entity.StandardId = dto.StandardId;
            entity.Topic = dto.Topic;
            entity.Difficulty = dto.Difficulty;
            entity.LearningObjective = dto.LearningObjective;
            entity.MultiMediaLink = dto.MultiMediaLink;

            // A null Standard in the DTO leaves entity.Standard as it was, while StandardId above
            // is always overwritten.
            if (dto.Standard != null)
            {
                entity.Standard = ApplicationContainer.Instance.ResolveConcrete<IStandardTranslator>().RestoreEntity(
                    dto.Standard);
            }
            if (dto.ResponseChoices != null)
            {
            // The entity's choices are cleared and rebuilt, so it ends with exactly the DTO's
            // choices. A null list in the DTO leaves them untouched.
            entity.ResponseChoices.Clear();
                foreach (ResponseChoiceDTO responseChoice in dto.ResponseChoices)
                {
                    IResponseChoice choice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceTranslator>().RestoreEntity(responseChoice);
                        entity.ResponseChoices.Add(choice);
                        // Points each restored choice back at this question so both ends of the
                        // relation agree.
                        choice.Question = entity;
                }
            }
        }
     }
    
}
