/*
 * Converts application properties both ways: RestoreEntity builds the entity from a DTO, and
 * StoreEntity does the reverse.
 */
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Services.ServiceModel {
    public interface IApplicationPropertiesTranslator {
        IApplicationProperties RestoreEntity(ApplicationPropertiesDTO dto);
        ApplicationPropertiesDTO StoreEntity(IApplicationProperties entity);
    }
}
