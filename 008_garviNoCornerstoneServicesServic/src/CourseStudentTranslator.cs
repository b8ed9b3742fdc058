/*
 * Maps ICourseStudent entities to CourseStudentDTO and back, after the base EntityTranslator
 * copies the shared fields. The sticker id is copied directly. The nested course and student are
 * translated by translators resolved from the application container at each call, and only when
 * they are non-null. Before any nested course is translated, the course translator has
 * IncludeCourseStudents set to false.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class CourseStudentTranslator : EntityTranslator<garviNo.Cornerstone.Domain.Entities.ICourseStudent, garviNo.Cornerstone.Domain.Repositories.ICourseStudentRepository, CourseStudentDTO>, garviNo.Cornerstone.Services.ServiceModel.IEntityTranslator<garviNo.Cornerstone.Domain.Entities.ICourseStudent, CourseStudentDTO>, garviNo.Cornerstone.Services.ServiceModel.ICourseStudentTranslator
    {
        public CourseStudentTranslator()
        {
        }

        protected override void AssignValuesFromEntity(garviNo.Cornerstone.Domain.Entities.ICourseStudent entity, CourseStudentDTO dto)
        {
            base.AssignValuesFromEntity(entity, dto);
            dto.StickerId = entity.StickerId;

            // A null course leaves dto.Course unset, so it keeps its default null.
            if (entity.Course != null)
            {
                var translator = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<ICourseTranslator>();
                // The flag is set before StoreEntity is called so that it takes effect during this
                // translation.
                translator.IncludeCourseStudents = false;
                dto.Course = translator.StoreEntity(entity.Course);
            }

            if (entity.Student != null)
                dto.Student = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<IStudentTranslator>().StoreEntity(entity.Student);
        }

        protected override void AssignValuesToEntity(CourseStudentDTO dto, garviNo.Cornerstone.Domain.Entities.ICourseStudent entity)
        {
            base.AssignValuesToEntity(dto, entity);
            entity.StickerId = dto.StickerId;

            // When the DTO has no course, the entity keeps its existing Course instead of having
            // it cleared.
            if (dto.Course != null)
            {
                var translator = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<ICourseTranslator>();
                // Set before RestoreEntity for the same reason as in the outgoing direction,
                // because the nested course is restored with the flag off.
                translator.IncludeCourseStudents = false;
                entity.Course = translator.RestoreEntity(dto.Course);
            }

            // The student translator is resolved on each call and not stored, and a null DTO
            // student leaves entity.Student as it was.
            if (dto.Student != null)
                entity.Student = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<IStudentTranslator>().RestoreEntity(dto.Student);
        }
    }
}
