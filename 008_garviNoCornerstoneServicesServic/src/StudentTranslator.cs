/*
 * Maps IStudent to and from StudentDTO and resolves a DTO to a local student by its StudentId
 * string rather than by Guid. Both overrides skip all work, the base call included, when their
 * source argument is null.
 */
using System;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class StudentTranslator : EntityTranslator<IStudent, IStudentRepository, StudentDTO>, IStudentTranslator
    {
        /// <summary>
        /// Queries the student repository with dto.StudentId and returns the match's Guid, or
        /// Guid.Empty when no student has that id.
        /// </summary>
        public override Guid FindLocalIdentity(StudentDTO dto)
        {
            Guid rvalue = Guid.Empty;
            var studentRepo = Configuration.ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>();
            IStudent found = studentRepo.GetByStudentId(dto.StudentId);
            if (found != null)
            {
                rvalue = found.Id;
            }
            return rvalue;
        }
        protected override void AssignValuesFromEntity(IStudent entity, StudentDTO dto)
        {
            if (entity != null)
            {
                base.AssignValuesFromEntity(entity, dto);

                dto.Id = entity.Id;
                dto.FirstName = entity.FirstName;
                dto.LastName = entity.LastName;
                dto.MiddleName = entity.MiddleName;
                dto.SecondLastName = entity.SecondLastName;
                dto.StudentId = entity.StudentId;
                dto.GradeLevel = entity.GradeLevel;
                dto.Active = entity.Active;
                dto.PartnerId = entity.PartnerId;
                dto.StudentIconUri = entity.StudentIconUri;
            }
        }
        protected override void AssignValuesToEntity(StudentDTO dto, IStudent entity)
        {
            if (dto != null)
            {
                base.AssignValuesToEntity(dto, entity);

                // This direction writes no Id, so the entity keeps its existing identity unless
                // the base step sets it.
                entity.FirstName = dto.FirstName;
                entity.LastName = dto.LastName;
                entity.MiddleName = dto.MiddleName;
                entity.SecondLastName = dto.SecondLastName;
                entity.StudentId = dto.StudentId;
                entity.GradeLevel = dto.GradeLevel;
                entity.Active = dto.Active;
                entity.PartnerId = dto.PartnerId;
                entity.StudentIconUri = dto.StudentIconUri;
            }
        }
     }
}
