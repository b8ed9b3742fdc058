/*
 * Copies mobile settings between entity and DTO member by member, after the base class handles the
 * shared members. Writing to an entity also raises a static event, so subscribers are told about
 * each entity once its new values are in place.
 */
using System;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class MobileSettingsTranslator : EntityTranslator<IMobileSettings, IMobileSettingsRepository, MobileSettingsDTO>, IMobileSettingsTranslator
    {
        /// <summary>
        /// Static, so a handler added once receives entities from every instance of this
        /// translator. It is raised only when values are written to an entity, never when a DTO is
        /// built.
        /// </summary>
        public static event Action<IMobileSettings> OnEntityTranslated;

        protected override void AssignValuesFromEntity(IMobileSettings entity, MobileSettingsDTO dto)
        {
            base.AssignValuesFromEntity(entity, dto);

            dto.ComputerName = entity.ComputerName;
            dto.ConfirmPassword = entity.ConfirmPassword;
            dto.Enabled = entity.Enabled;
            dto.Password = entity.Password;
            dto.UseConstructedResponse = entity.UseConstructedResponse;
            dto.RequireSessionCode = entity.RequireSessionCode;
            dto.SessionCode = entity.SessionCode;
            dto.AllowWebStudents = entity.AllowWebStudents;
        }

        protected override void AssignValuesToEntity(MobileSettingsDTO dto, IMobileSettings entity)
        {
            base.AssignValuesToEntity(dto, entity);

            entity.ComputerName = dto.ComputerName;
            entity.ConfirmPassword = dto.ConfirmPassword;
            entity.Enabled = dto.Enabled;
            entity.Password = dto.Password;
            entity.UseConstructedResponse = dto.UseConstructedResponse;
            entity.RequireSessionCode = dto.RequireSessionCode;
            entity.SessionCode = dto.SessionCode;
            entity.AllowWebStudents = dto.AllowWebStudents;

            // Raised last so handlers see the fully updated entity. The null check skips the call
            // when nothing has subscribed.
            if (OnEntityTranslated != null)
            {
                OnEntityTranslated(entity);
            }
        }
    }
}
