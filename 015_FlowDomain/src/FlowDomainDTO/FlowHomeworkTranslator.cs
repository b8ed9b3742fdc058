namespace FlowDomainDTO
{
    using System;
    using FlowDomain;

    /// <summary>
    /// Turns a homework into the DTO sent to the homework server and back. The session a
    /// homework belongs to is not carried.
    /// </summary>
    public class FlowHomeworkTranslator
    {
        /// <summary>
        /// A null entity gives an empty DTO.
        /// </summary>
        public FlowHomeworkDTO StoreEntity(FlowHomework entity)
        {
            FlowHomeworkDTO dto = new FlowHomeworkDTO();
            if (entity == null)
            {
                return dto;
            }
            dto.Id = entity.Id;
            dto.HomeworkId = entity.HomeWorkId;
            dto.HomeworkIdPrefix = entity.HomeWorkIdPrefix;
            dto.ClassName = entity.ClassName;
            dto.Description = entity.Description;
            dto.InstructorName = entity.InstructorName;
            dto.InstructorEmail = entity.InstructorEmail;
            dto.InstructorPassword = entity.InstructorPassword;
            dto.DateLimit = entity.DateLimit;
            return dto;
        }

        public FlowHomework RestoreEntity(FlowHomeworkDTO dto)
        {
            FlowHomework entity = new FlowHomework();
            if (dto.Id != Guid.Empty)
            {
                entity.Id = dto.Id;
            }
            entity.HomeWorkId = dto.HomeworkId;
            entity.HomeWorkIdPrefix = dto.HomeworkIdPrefix;
            entity.ClassName = dto.ClassName;
            entity.Description = dto.Description;
            entity.InstructorName = dto.InstructorName;
            entity.InstructorEmail = dto.InstructorEmail;
            entity.InstructorPassword = dto.InstructorPassword;
            entity.DateLimit = dto.DateLimit;
            return entity;
        }
    }
}
