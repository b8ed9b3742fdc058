/*
 * Copies answer key values between the domain entity and AnswerKeyDTO in both directions, and the
 * base class copies the shared members first. Toward the DTO, questions are copied only when the
 * current persistence session asks for heavy entities. Toward the entity, the entity's questions
 * are matched against the DTO list by Id: those absent from the DTO are removed, and restored
 * questions not already held are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class AnswerKeyTranslator : EntityTranslator<IAnswerKey, IAnswerKeyRepository, AnswerKeyDTO>, IAnswerKeyTranslator
    {

        protected override void AssignValuesFromEntity(IAnswerKey entity, AnswerKeyDTO dto)
        {
            // Read once per call from the current persistence session. When false, the DTO's
            // Questions stays null even if the entity has questions, and QuestionCount is still
            // copied.
            var loadHeavyEntities = Configuration.ApplicationContainer.Instance.ResolveConcrete<garviNo.Cornerstone.DomainLibrary.IPersistenceSessionManager>().GetSession().LoadHeavyEntities;

            base.AssignValuesFromEntity(entity, dto);

            dto.Name = entity.Name;
            dto.TestFilename = entity.TestFilename;
            dto.QuestionCount = entity.QuestionCount;
            dto.HasTeachingSessionData = entity.HasTeachingSessionData;
            dto.ExternalId = entity.ExternalId;
            dto.PluginId = entity.PluginId;

            // Each question becomes a DTO through the question translator, in the entity's own
            // order.
            if(entity.Questions != null && loadHeavyEntities)
            {
                dto.Questions = new List<QuestionDTO>();
                var questionTranslator = Configuration.ApplicationContainer.Instance.ResolveConcrete<IQuestionTranslator>();
                foreach(var item in entity.Questions)
                {
                    var result = questionTranslator.StoreEntity(item);

                    dto.Questions.Add(result);
                }

            }
        }

        protected override void AssignValuesToEntity(AnswerKeyDTO dto, garviNo.Cornerstone.Domain.Entities.IAnswerKey entity)
        {
            // Questions to drop are gathered during the scan and removed afterwards, so
            // entity.Questions is not changed while it is being enumerated.
            List<IQuestion> removeList = new List<IQuestion>();
            base.AssignValuesToEntity(dto, entity);

            entity.Name = dto.Name;
            entity.TestFilename = dto.TestFilename;
            entity.QuestionCount = dto.QuestionCount;
            entity.HasTeachingSessionData = dto.HasTeachingSessionData;
            entity.ExternalId = dto.ExternalId;
            entity.PluginId = dto.PluginId;

            // A null list leaves the entity's questions untouched, and an empty list removes them
            // all. Example: the entity holds Ids 1, 2 and 3 and the DTO holds 2 and 4. Ids 1 and 3
            // are removed, then 2 and 4 are restored, and each is added only if entity.Questions
            // does not already contain it.
            if (dto.Questions != null)
            {
                foreach (var item in entity.Questions)
                {
                    bool found = false;
                    foreach (var question in dto.Questions)
                    {
                        if (question.Id == item.Id)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found == false)
                    {
                        removeList.Add(item);
                    }
                }
                foreach (var question in removeList)
                {
                    entity.RemoveQuestion(question);
                }

                foreach (QuestionDTO questionDTO in dto.Questions)
                {
                    var question = Configuration.ApplicationContainer.Instance.ResolveConcrete<IQuestionTranslator>().RestoreEntity(questionDTO);

                    if (!entity.Questions.Contains(question))
                    {
                        entity.AddQuestion(question);
                    }
                }
            }
        }
    }
}
