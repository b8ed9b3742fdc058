/*
 * Maps IUser to and from UserDTO and hands the role to the role translator in both directions, so
 * the role's privileges follow that translator's heavy-entity rule.
 */
using garviNo.Cornerstone.Configuration;
using Cryptography;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class UserTranslator : EntityTranslator<IUser, IUserRepository, UserDTO>, IUserTranslator
    {
        /// <summary>
        /// Resolved once when the translator is constructed, then reused for every call.
        /// </summary>
        private IRoleTranslator roleTranslator = ApplicationContainer.Instance.ResolveConcrete<IRoleTranslator>();
        protected override void AssignValuesFromEntity(IUser entity, UserDTO dto)
        {
            if (entity != null)
            {
                base.AssignValuesFromEntity(entity, dto);
                dto.Username = entity.Username;
                if (entity.Role != null)
                {
                    dto.Role = roleTranslator.StoreEntity(entity.Role);
                }
                dto.LastLoginDate = entity.LastLoginDate;
                dto.RequiresPasswordChange = entity.RequiresPasswordChange;
            }
        }
        protected override void AssignValuesToEntity(UserDTO dto, IUser entity)
        {
            if (dto != null)
            {
                base.AssignValuesToEntity(dto, entity);
                entity.Username = dto.Username;
                // Only outside the client, and only when the entity has no hash yet, a hash of the
                // username is stored, so this method never replaces an existing hash.
                if (!ApplicationContainer.Instance.IsClient && string.IsNullOrEmpty(entity.PasswordHash))
                {
                    entity.PasswordHash = ApplicationContainer.Instance.ResolveConcrete<IHasher>().HashPassword(dto.Username);
                }
                // A null role in the DTO leaves the entity's role unchanged.
                if (dto.Role != null)
                {
                    entity.Role = roleTranslator.RestoreEntity(dto.Role);
                }
                entity.RequiresPasswordChange = dto.RequiresPasswordChange;
                entity.LastLoginDate = dto.LastLoginDate;
            }
        }
     }
}
