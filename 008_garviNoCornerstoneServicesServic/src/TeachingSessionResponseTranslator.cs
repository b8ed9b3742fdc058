/*
 * Generic base for the response translators. Each concrete subclass names its entity, repository
 * and DTO types and inherits this mapping of the session student and the response text.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    /// <summary>
    /// The constraints make TeachingSessionStudent and Response reachable on both T and V.
    /// </summary>
    public abstract class TeachingSessionResponseTranslator<T, U, V> : EntityTranslator<T, U, V> where
        T : class, ITeachingSessionResponse where
        U : DomainLibrary.IRepository<T> where
        V : TeachingSessionResponseDTO, new()
    {
        protected override void AssignValuesFromEntity(T entity, V dto)
        {
            base.AssignValuesFromEntity(entity, dto);
            // The student is translated only when present; the response text is copied either way.
            if (entity.TeachingSessionStudent != null)
            {
                dto.TeachingSessionStudent = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentTranslator>().StoreEntity(entity.TeachingSessionStudent);
            }
            dto.Response = entity.Response;
        }

        protected override void AssignValuesToEntity(V dto, T entity)
        {
            base.AssignValuesToEntity(dto, entity);
            // A null student in the DTO keeps the entity's current student.
            if (dto.TeachingSessionStudent != null)
            {
                entity.TeachingSessionStudent = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentTranslator>().RestoreEntity(dto.TeachingSessionStudent);
            }
            entity.Response = dto.Response;
        }
    }
}
