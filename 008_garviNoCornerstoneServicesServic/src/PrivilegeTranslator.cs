/*
 * Maps privileges between IPrivilege and PrivilegeDTO, copying only Id and Name on top of the base
 * timestamp handling. DisplayName, Children and Dependencies are not mapped, so StoreEntity leaves
 * them at their constructor defaults.
 */
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class PrivilegeTranslator : EntityTranslator<IPrivilege, IPrivilegeRepository, PrivilegeDTO>, IPrivilegeTranslator
    {
        protected override void AssignValuesFromEntity(IPrivilege entity, PrivilegeDTO dto)
        {
            if (entity != null)
            {
                base.AssignValuesFromEntity(entity, dto);

                dto.Id = entity.Id;
                dto.Name = entity.Name;

            }
        }

        protected override void AssignValuesToEntity(PrivilegeDTO dto, IPrivilege entity)
        {
            if (dto != null)
            {
                base.AssignValuesToEntity(dto, entity);

                // Unlike the base, this sets the Id unconditionally, including Guid.Empty and when
                // PreserveIds is set.
                entity.Id = dto.Id;
                entity.Name = dto.Name;
            }
        }
    }
}
