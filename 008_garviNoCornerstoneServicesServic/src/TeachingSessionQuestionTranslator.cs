/*
 * Converts a session question between its domain entity and its DTO. The question, screenshot,
 * each student response and each answer option are handed to translators resolved from the
 * application container. Responses are sent by runtime type to one of six response translators,
 * and IncludeStudentResponses turns that whole part on or off in both directions. On the way back,
 * responses are synchronized by Id, and answer options are either rebuilt or only have their
 * correctness flags updated, depending on whether the container runs as a client.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeachingSessionQuestionTranslator : EntityTranslator<ITeachingSessionQuestion, ITeachingSessionQuestionRepository, TeachingSessionQuestionDTO>, ITeachingSessionQuestionTranslator
    {
        /// <summary>
        /// The logger is looked up once, when the type is first used, instead of on every call.
        /// </summary>
        private static Utility.ILog log = ApplicationContainer.Instance.ResolveConcrete<Utility.ILogManager>().GetLogger(typeof(TeachingSessionQuestionTranslator));

        /// <summary>
        /// When this is false, responses are neither written to the DTO nor synchronized back to
        /// the entity; the constructor sets it to true.
        /// </summary>
        public bool IncludeStudentResponses { get; set; }

        public TeachingSessionQuestionTranslator()
        {
            IncludeStudentResponses = true;
        }

        /// <summary>
        /// Builds the DTO from the entity. The nested question is always translated, while the
        /// screenshot and the responses are set only when present.
        /// </summary>
        protected override void AssignValuesFromEntity(ITeachingSessionQuestion entity, TeachingSessionQuestionDTO dto)
        {
            base.AssignValuesFromEntity(entity, dto);
            dto.Question = ApplicationContainer.Instance.ResolveConcrete<IQuestionTranslator>().StoreEntity(entity.Question);
            dto.IsOmitted = entity.IsOmitted;
            dto.AllCorrect = entity.AllCorrect;
            dto.AllIncorrect = entity.AllIncorrect;
            dto.UseSpecifiedAnswer = entity.UseSpecifiedAnswer;

            // A null screenshot leaves dto.Screenshot unset instead of passing null to the
            // screenshot translator.
            if (entity.Screenshot != null)
            {
                dto.Screenshot = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotTranslator>().StoreEntity(entity.Screenshot);
            }

            // An empty response collection is treated like a missing one: dto.StudentResponses
            // stays unset rather than becoming an empty list.
            if (IncludeStudentResponses && entity.StudentResponses != null && entity.StudentResponses.Count > 0)
            {
                dto.StudentResponses = new List<TeachingSessionResponseDTO>();
                foreach (var studentresponse in entity.StudentResponses)
                {
                    // The type checks run in a fixed order, so a response that implements more
                    // than one of these interfaces goes to the first matching translator.
                    if (studentresponse is ITeachingSessionMultipleChoiceResponse)
                    {
                        dto.StudentResponses.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionMultipleChoiceResponseTranslator>().StoreEntity(studentresponse as ITeachingSessionMultipleChoiceResponse));
                    }
                    else if (studentresponse is ITeachingSessionNumericResponse)
                    {
                        dto.StudentResponses.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionNumericResponseTranslator>().StoreEntity(studentresponse as ITeachingSessionNumericResponse));
                    }
                    else if (studentresponse is ITeachingSessionTrueFalseResponse)
                    {
                        dto.StudentResponses.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTrueFalseResponseTranslator>().StoreEntity(studentresponse as ITeachingSessionTrueFalseResponse));
                    }
                    else if (studentresponse is ITeachingSessionYesNoResponse)
                    {
                        dto.StudentResponses.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionYesNoResponseTranslator>().StoreEntity(studentresponse as ITeachingSessionYesNoResponse));
                    }
                    else if (studentresponse is ITeachingSessionShortAnswerResponse)
                    {
                        dto.StudentResponses.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionShortAnswerResponseTranslator>().StoreEntity(studentresponse as ITeachingSessionShortAnswerResponse));
                    }
                    else if (studentresponse is ITeachingSessionConstructedResponse)
                    {
                        dto.StudentResponses.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionConstructedResponseTranslator>().StoreEntity(studentresponse as ITeachingSessionConstructedResponse));
                    }
                    else
                    {
                        // A response of any other type is logged and left out, so the DTO can hold
                        // fewer responses than the entity.
                        log.Warn(" Could not AssignValuesFromEntity, No translator found for response of type " + studentresponse.GetType());
                    }
                }
            }

            // The answer list is always created, unlike the response list, so callers get an empty
            // list when the entity has no answers.
            dto.Answers = new List<TeachingSessionQuestionAnswerDTO>();
            if (entity.Answers != null)
            {
                foreach (var answer in entity.Answers)
                {
                    dto.Answers.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionAnswerTranslator>().StoreEntity(answer));
                }
            }            
        }

        /// <summary>
        /// Writes DTO values back onto an existing entity. Nested objects are restored through
        /// their translators, and the two collections are merged rather than simply assigned.
        /// </summary>
        protected override void AssignValuesToEntity(TeachingSessionQuestionDTO dto, ITeachingSessionQuestion entity)
        {
            // These checks only write a debug message; the method carries on in either case.
            if (dto == null)
            {
                log.Debug("Null sessionQuestionDTO");
            }
            if (entity == null)
            {
                log.Debug("Null sessionQuestionEntity");
            }

            base.AssignValuesToEntity(dto, entity);

            entity.Question = ApplicationContainer.Instance.ResolveConcrete<IQuestionTranslator>().RestoreEntity(dto.Question);
            entity.IsOmitted = dto.IsOmitted;
            entity.AllCorrect = dto.AllCorrect;
            entity.AllIncorrect = dto.AllIncorrect;
            entity.UseSpecifiedAnswer = dto.UseSpecifiedAnswer;

            // A null screenshot in the DTO keeps the screenshot the entity already has.
            if (dto.Screenshot != null)
            {
                entity.Screenshot = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotTranslator>().RestoreEntity(dto.Screenshot);
            }

            // Removals are gathered first and applied after the loop, because removing from
            // entity.StudentResponses while iterating over it would change the collection under
            // its enumerator.
            var responsesToRemove = new List<ITeachingSessionResponse>();

            // A null DTO list leaves the entity's responses alone, whereas an empty list removes
            // all of them.
            if (IncludeStudentResponses && dto.StudentResponses != null)
            {
                // Responses are kept or removed by Id. For example, entity responses with Ids 1, 2
                // and 3 checked against DTO responses with Ids 2 and 4 mark 1 and 3 for removal.
                foreach (var response in entity.StudentResponses)
                {
                    bool responsePresentInDTOCollection = false;
                    foreach (var subDto in dto.StudentResponses)
                    {
                        if (subDto.Id == response.Id)
                        {
                            responsePresentInDTOCollection = true;
                            break;
                        }
                    }
                    if (!responsePresentInDTOCollection)
                    {
                        responsesToRemove.Add(response);
                    }
                }
                foreach (var response in responsesToRemove)
                {
                    entity.RemoveStudentResponse(response);
                }
                // Every DTO response is then restored, which covers both kept ones and new ones
                // such as Id 4 in the example above.
                foreach (var subDto in dto.StudentResponses)
                {
                    ITeachingSessionResponse subEntity = null;
                    if (subDto is TeachingSessionMultipleChoiceResponseDTO)
                    {
                        subEntity = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionMultipleChoiceResponseTranslator>().RestoreEntity(subDto as TeachingSessionMultipleChoiceResponseDTO);
                    }
                    else if (subDto is TeachingSessionNumericResponseDTO)
                    {
                        subEntity = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionNumericResponseTranslator>().RestoreEntity(subDto as TeachingSessionNumericResponseDTO);
                    }
                    else if (subDto is TeachingSessionTrueFalseResponseDTO)
                    {
                        subEntity = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTrueFalseResponseTranslator>().RestoreEntity(subDto as TeachingSessionTrueFalseResponseDTO);
                    }
                    else if (subDto is TeachingSessionYesNoResponseDTO)
                    {
                        subEntity = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionYesNoResponseTranslator>().RestoreEntity(subDto as TeachingSessionYesNoResponseDTO);
                    }
                    else if (subDto is TeachingSessionShortAnswerResponseDTO)
                    {
                        subEntity = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionShortAnswerResponseTranslator>().RestoreEntity(subDto as TeachingSessionShortAnswerResponseDTO);
                    }
                    else if (subDto is TeachingSessionConstructedResponseDTO)
                    {
                        subEntity = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionConstructedResponseTranslator>().RestoreEntity(subDto as TeachingSessionConstructedResponseDTO);
                    }
                    else
                    {
                        // An unknown DTO type leaves subEntity null, so that response is neither
                        // added nor linked back to this question.
                        log.Warn(" Could not AssignValuesToEntity, No translator found for response of type " + subDto.GetType());
                    }
                    // Contains stops a restored response the entity already holds, such as the
                    // kept Id 2, from being added a second time.
                    if (subEntity != null && !entity.StudentResponses.Contains(subEntity))
                    {
                        entity.AddStudentResponse(subEntity);
                    }
                    // The back-reference is set on every restored response, new or existing, so
                    // both ends of the relation point at each other.
                    if (subEntity != null)
                    {
                        subEntity.TeachingSessionQuestion = entity;
                    }
                }
            }

            // On the client, the answer options are rebuilt from the DTO. Elsewhere, existing
            // options keep their identity and take only their correctness flag from the DTO.
            if (ApplicationContainer.Instance.IsClient)
            {
                // Because the list is cleared first, a null or empty dto.Answers leaves the client
                // entity with no answers.
                entity.Answers.Clear();
                if (dto.Answers != null)
                {
                    foreach (var answerDTO in dto.Answers)
                    {
                        var answer = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionAnswerTranslator>().RestoreEntity(answerDTO); 
                        answer.SessionQuestion = entity;
                        entity.Answers.Add(answer);
                    }
                }
            }
            else
            {
                // Answers are matched by Id: a DTO answer with Id 7 updates the entity answer with
                // Id 7, and DTO answers with no match are ignored. Nothing is added or removed
                // here.
                if (dto.Answers != null)
                {
                    foreach (var answerDTO in dto.Answers)
                    {
                        foreach (var answer in entity.Answers)
                        {
                            if (answerDTO.Id == answer.Id)
                            {
                                answer.IsCorrect = answerDTO.IsCorrect;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
