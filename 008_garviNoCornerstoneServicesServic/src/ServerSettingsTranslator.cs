/*
 * Maps four server settings between IServerSettings and ServerSettingsDTO for the generic
 * EntityTranslator: the session timeout in minutes, the per-user and system-wide filespace
 * allocations, and the client update flag.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class ServerSettingsTranslator : EntityTranslator<IServerSettings, IServerSettingsRepository, ServerSettingsDTO>, IServerSettingsTranslator
    {
        protected override void AssignValuesFromEntity(IServerSettings entity, ServerSettingsDTO dto)
        {
            // A null entity leaves the DTO untouched and skips the base call too. The incoming
            // direction guards a null DTO the same way.
            if (entity != null)
            {
                base.AssignValuesFromEntity(entity, dto);

                dto.AuthSessionTimeoutMinutes = entity.AuthSessionTimeoutMinutes;
                dto.PerUserFilespaceAllocation = entity.PerUserFilespaceAllocation;
                dto.SystemwideFilespaceAllocation = entity.SystemwideFilespaceAllocation;
                dto.CanClientUpdate = entity.CanClientUpdate;
            }
        }
        protected override void AssignValuesToEntity(ServerSettingsDTO dto, IServerSettings entity)
        {
            if (dto != null)
            {
                base.AssignValuesToEntity(dto, entity);

                entity.AuthSessionTimeoutMinutes = dto.AuthSessionTimeoutMinutes;
                entity.PerUserFilespaceAllocation = dto.PerUserFilespaceAllocation;
                entity.SystemwideFilespaceAllocation = dto.SystemwideFilespaceAllocation;
                entity.CanClientUpdate = dto.CanClientUpdate;
            }
        }
    }
}
