/*
 * Maps IAuthSession entities to AuthSessionDTO and back, building on EntityTranslator for the
 * shared fields. The nested authorized user is translated by an IUserTranslator taken from the
 * application container. Each override runs the base copy first and then the session-specific
 * fields.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class AuthSessionTranslator : EntityTranslator<garviNo.Cornerstone.Domain.Entities.IAuthSession, garviNo.Cornerstone.Domain.Repositories.IAuthSessionRepository, AuthSessionDTO>, garviNo.Cornerstone.Services.ServiceModel.IAuthSessionTranslator, garviNo.Cornerstone.Services.ServiceModel.IEntityTranslator<garviNo.Cornerstone.Domain.Entities.IAuthSession, AuthSessionDTO>
    {
        /// <summary>
        /// A field initializer, so the user translator is resolved once for each
        /// AuthSessionTranslator, before the constructor body runs.
        /// </summary>
        IUserTranslator userTranslator = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<IUserTranslator>();

        public AuthSessionTranslator()
            : base()
        {
        }

        protected override void AssignValuesFromEntity(IAuthSession entity, AuthSessionDTO dto)
        {
            // A null entity leaves the DTO exactly as it was.
            if (entity == null)
                return;

            base.AssignValuesFromEntity(entity, dto);

            // The user is passed on even when it is null, so what arrives in the DTO then depends
            // on how the user translator handles null.
            dto.AuthorizedUser = userTranslator.StoreEntity(entity.AuthorizedUser);
            dto.LastUsed = entity.LastUsed;
        }

        protected override void AssignValuesToEntity(AuthSessionDTO dto, IAuthSession entity)
        {
            if (dto == null)
                return;

            base.AssignValuesToEntity(dto, entity);

            // When the DTO has no user, the entity keeps whatever AuthorizedUser it already had
            // instead of having it cleared.
            if (dto.AuthorizedUser != null)
                entity.AuthorizedUser = userTranslator.RestoreEntity(dto.AuthorizedUser);

            entity.LastUsed = dto.LastUsed;
        }
    }
}
