/*
 * Converts between the domain's IApplicationProperties and ApplicationPropertiesDTO in both
 * directions. StoreEntity builds a new DTO and copies values out of the entity. RestoreEntity gets
 * a concrete entity from the application container and copies the DTO's values into it. Both
 * directions copy the same three fields, so a field added to one helper has to be added to the
 * other to survive a round trip.
 */
namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class ApplicationPropertiesTranslator : IApplicationPropertiesTranslator
    {
        public ApplicationPropertiesTranslator()
        { 
            
        }

        public ApplicationPropertiesDTO StoreEntity(garviNo.Cornerstone.Utility.IApplicationProperties entity)
        {
            ApplicationPropertiesDTO dto = new ApplicationPropertiesDTO();

            AssignValuesFromEntity(entity, dto);

            return dto;
        }

        public garviNo.Cornerstone.Utility.IApplicationProperties RestoreEntity(ApplicationPropertiesDTO dto)
        {
            // The entity comes from the container rather than being created here, so the concrete
            // type is whatever is registered for IApplicationProperties.
            garviNo.Cornerstone.Utility.IApplicationProperties entity = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<garviNo.Cornerstone.Utility.IApplicationProperties>();

            AssignValuesToEntity(dto, entity);

            return entity;
        }

        /// <summary>
        /// Expects both arguments to be non-null, because it reads and writes their properties
        /// without any check.
        /// </summary>
        protected void AssignValuesFromEntity(garviNo.Cornerstone.Utility.IApplicationProperties entity, ApplicationPropertiesDTO dto)
        {
            dto.ApplicationVersion = entity.ApplicationVersion;
            dto.DatabaseVersion = entity.DatabaseVersion;
            dto.IsDatabaseAvailable = entity.IsDatabaseAvailable;
        }

        protected void AssignValuesToEntity(ApplicationPropertiesDTO dto, garviNo.Cornerstone.Utility.IApplicationProperties entity)
        {
            entity.ApplicationVersion = dto.ApplicationVersion;
            entity.DatabaseVersion = dto.DatabaseVersion;
            entity.IsDatabaseAvailable = dto.IsDatabaseAvailable;
        }
    }
}
