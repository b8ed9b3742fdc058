/*
 * Maps ITeacher to and from TeacherDTO. Beyond the base EntityTranslator step, only the Id is
 * copied, and each direction skips a null source.
 */
using System;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class TeacherTranslator : EntityTranslator<ITeacher, ITeacherRepository, TeacherDTO>, ITeacherTranslator
    {
        /// <summary>
        /// Returns Guid.Empty for every DTO, so this method never matches a teacher to a local one.
        /// </summary>
        public override Guid FindLocalIdentity(TeacherDTO dto)
        {
            Guid rvalue = Guid.Empty;
            return rvalue;
        }
        protected override void AssignValuesFromEntity(ITeacher entity, TeacherDTO dto)
        {
            if (entity != null)
            {
                base.AssignValuesFromEntity(entity, dto);
                dto.Id = entity.Id;
            }
        }
        protected override void AssignValuesToEntity(TeacherDTO dto, ITeacher entity)
        {
            if (dto != null)
            {
                base.AssignValuesToEntity(dto, entity);
                entity.Id = dto.Id;
            }
        }
    }
}
