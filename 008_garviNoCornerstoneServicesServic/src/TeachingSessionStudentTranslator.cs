/*
 * Translates a session student between entity and DTO. It copies the pad number, session ID and
 * name, and the correct, incorrect, unresponded and percent figures field by field in both
 * directions. The linked student record goes through the student translator, and only when one is
 * present.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeachingSessionStudentTranslator : EntityTranslator<ITeachingSessionStudent, ITeachingSessionStudentRepository, TeachingSessionStudentDTO>, ITeachingSessionStudentTranslator
    {
        protected override void AssignValuesFromEntity(ITeachingSessionStudent entity, TeachingSessionStudentDTO dto)
        {
            base.AssignValuesFromEntity(entity, dto);
            dto.PadId = entity.PadId;
            dto.StudentIdInputForSession = entity.StudentIdInputForSession;
            dto.NumberCorrect = entity.NumberCorrect;
            dto.NumberIncorrect = entity.NumberIncorrect;
            dto.NumberUnresponded = entity.NumberUnresponded;
            dto.PercentCorrect = entity.PercentCorrect;
            dto.StudentNameForSession = entity.StudentNameForSession;

            // With no linked student, the DTO's Student stays unset and the student translator is
            // not called.
            if (entity.Student != null)
            {
                dto.Student = ApplicationContainer.Instance.ResolveConcrete<IStudentTranslator>().StoreEntity(entity.Student);
            }
        }

        protected override void AssignValuesToEntity(TeachingSessionStudentDTO dto, ITeachingSessionStudent entity)
        {
            base.AssignValuesToEntity(dto, entity);
            entity.PadId = dto.PadId;
            entity.StudentIdInputForSession = dto.StudentIdInputForSession;
            entity.NumberCorrect = dto.NumberCorrect;
            entity.NumberIncorrect = dto.NumberIncorrect;
            entity.NumberUnresponded = dto.NumberUnresponded;
            entity.PercentCorrect = dto.PercentCorrect;
            entity.StudentNameForSession = dto.StudentNameForSession;
            
            // A DTO without a Student keeps the entity's existing student link instead of clearing
            // it, so sending null cannot detach a student.
            if (dto.Student != null)
            {
                entity.Student = ApplicationContainer.Instance.ResolveConcrete<IStudentTranslator>().RestoreEntity(dto.Student);
            }
        }
    }
}
