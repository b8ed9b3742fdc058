/*
 * Copies teaching session values between the entity and TeachingSessionDTO, and hands the nested
 * course, students, questions and answer key to their own translators from the application
 * container. Toward the DTO, students and questions are copied only when the persistence session
 * asks for heavy entities, while the course and answer key are copied whenever present. Toward the
 * entity, IsReferenceOnly chooses between only looking up the course by Id and fully restoring the
 * nested objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeachingSessionTranslator : EntityTranslator<ITeachingSession, ITeachingSessionRepository, TeachingSessionDTO>, ITeachingSessionTranslator
    {
        /// <summary>
        /// Resolved once when the translator is built and reused for every student in both
        /// directions; the other nested translators are resolved on each call.
        /// </summary>
        private ITeachingSessionStudentTranslator studentTranslator = Configuration.ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentTranslator>();

        /// <summary>
        /// When true, only the scalar members and the course are written to the entity, and the
        /// course is loaded from its repository by dto.Course.Id. The entity's students, questions
        /// and answer key are left as they are, and the DTO must carry a course.
        /// </summary>
        public bool IsReferenceOnly { get; set; }

        protected override void AssignValuesFromEntity(ITeachingSession entity, TeachingSessionDTO dto)
        {
            var loadHeavyEntities = Configuration.ApplicationContainer.Instance.ResolveConcrete< DomainLibrary.IPersistenceSessionManager>().GetSession().LoadHeavyEntities;

            base.AssignValuesFromEntity(entity, dto);

            dto.IsSelfPaced = entity.IsSelfPaced;
            dto.StartTime = entity.StartTime;
            dto.EndTime = entity.EndTime;
            dto.SessionName = entity.SessionName;
            dto.IsEnded = entity.IsEnded;
            dto.Average = entity.Average;
            dto.HighestScore = entity.HighestScore;
            dto.LowestScore = entity.LowestScore;
            dto.SentToPartnerSuccess = entity.SentToPartnerSuccess;
            dto.SentToPartnerTime = entity.SentToPartnerTime;
            dto.PartnerName = entity.PartnerName;
            dto.PluginId = entity.PluginId;

            if (entity.Course != null)
            {
                dto.Course = Configuration.ApplicationContainer.Instance.ResolveConcrete<ICourseTranslator>().StoreEntity(entity.Course);
            }

            if (loadHeavyEntities && entity.Students != null)
            {
                dto.Students = new List<TeachingSessionStudentDTO>();
                foreach (var item in entity.Students)
                {
                    var result = this.studentTranslator.StoreEntity(item);

                    dto.Students.Add(result);
                }
            }

            // An empty question list is skipped as well, so the DTO gets no Questions list rather
            // than an empty one. Students instead get an empty list whenever the entity's list is
            // non-null.
            if(loadHeavyEntities && entity.Questions != null && entity.Questions.Count > 0)
            {
                var questionTranslator = Configuration.ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionTranslator>();
                dto.Questions = new List<TeachingSessionQuestionDTO>();
                foreach(var item in entity.Questions)
                {
                    dto.Questions.Add(questionTranslator.StoreEntity(item));
                }
            }

            // AnswerKeyTranslator reads the same session flag, so the key's questions follow the
            // same heavy-entity rule.
            if (entity.AnswerKey != null)
            {
                dto.AnswerKey = Configuration.ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyTranslator>().StoreEntity(entity.AnswerKey);
            }
        }

        protected override void AssignValuesToEntity(TeachingSessionDTO dto, ITeachingSession entity)
        {
            // Students to drop are gathered during the scan and removed afterwards, so
            // entity.Students is not changed while it is being enumerated.
            List<ITeachingSessionStudent> removeList = new List<ITeachingSessionStudent>();

            base.AssignValuesToEntity(dto, entity);

            entity.IsSelfPaced = dto.IsSelfPaced;
            entity.StartTime = dto.StartTime;
            entity.EndTime = dto.EndTime;
            entity.SessionName = dto.SessionName;
            entity.IsEnded = dto.IsEnded;
            entity.Average = dto.Average;
            entity.HighestScore = dto.HighestScore;
            entity.LowestScore = dto.LowestScore;
            entity.SentToPartnerTime = dto.SentToPartnerTime;
            entity.SentToPartnerSuccess = dto.SentToPartnerSuccess;
            entity.PartnerName = dto.PartnerName;
            entity.PluginId = dto.PluginId;

            if (this.IsReferenceOnly)
            {
                entity.Course = Configuration.ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetById(dto.Course.Id);
            }
            else
            {
                if (dto.Course != null)
                {
                    entity.Course = Configuration.ApplicationContainer.Instance.ResolveConcrete<ICourseTranslator>().RestoreEntity(dto.Course);
                }

                // A null list leaves the students untouched. Example: the entity has Ids 5 and 6
                // and the DTO has 6 and 7. Id 5 is removed, then 6 and 7 are restored, and each is
                // added only if not already contained.
                if (dto.Students != null)
                {
                    foreach (var item in entity.Students)
                    {
                        bool found = false;
                        foreach (var student in dto.Students)
                        {
                            if (student.Id == item.Id)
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
                    foreach (var student in removeList)
                    {
                        entity.RemoveStudent(student);
                    }

                    foreach (TeachingSessionStudentDTO studentDTO in dto.Students)
                    {
                        var student = this.studentTranslator.RestoreEntity(studentDTO);
                        if (!entity.Students.Contains(student))
                        {
                            entity.AddStudent(student);
                        }

                        // Set for every restored student, whether newly added or already present,
                        // so each one points back to this session.
                        student.TeachingSession = entity;
                    }
                }

                // Unlike students, questions are never removed here, so ones absent from the DTO
                // stay on the entity. Each restored question is linked back to this session.
                if (dto.Questions != null)
                {
                    var questionTranslator = Configuration.ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionTranslator>();
                    foreach (TeachingSessionQuestionDTO questionDTO in dto.Questions)
                    {
                        var question = questionTranslator.RestoreEntity(questionDTO);
                        if(!entity.Questions.Contains(question))
                        {
                            entity.AddQuestion(question);
                        }

                        question.TeachingSession = entity;
                    }
                }

                // A null answer key in the DTO leaves the entity's current answer key in place.
                if (dto.AnswerKey != null)
                {
                    entity.AnswerKey = Configuration.ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyTranslator>().RestoreEntity(dto.AnswerKey);
                }
            }
        }
    }
}
