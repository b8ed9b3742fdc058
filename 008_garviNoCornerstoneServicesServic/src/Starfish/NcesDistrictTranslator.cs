/*
 * Maps an NCES district between its domain entity and NcesDistrictDTO in both directions, through
 * two overrides of the EntityTranslator base class. Each override first runs the base class's copy
 * and then copies the same seven fields, so those seven survive a round trip.
 */
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish {
    /// <summary>
    /// This class translates between the NcesDistrict Model Object and the NcesDistrict Data Transport Object
    /// </summary>
    public class NcesDistrictTranslator : EntityTranslator<INcesDistrict, INcesDistrictRepository, NcesDistrictDTO>, INcesDistrictTranslator {

        /// <summary>
        /// Constructor
        /// </summary>
        public NcesDistrictTranslator() { }

        /// <summary>
        /// Fills the DTO from the entity. StateDistricID, the physical address fields and
        /// CountyNames are not set here.
        /// </summary>
        protected override void AssignValuesFromEntity(INcesDistrict entity, NcesDistrictDTO dto) {
            base.AssignValuesFromEntity(entity, dto);
            dto.DistricID = entity.DistrictId;
            dto.Name = entity.Name;
            dto.Telephone = entity.Telephone;
            dto.MailingAddressOne = entity.MailingAddressOne;
            dto.MailingCity = entity.MailingCity;
            dto.MailingState = entity.MailingState;
            // The DTO's MailingZipCode pairs with the entity's MailingZip.
            dto.MailingZipCode = entity.MailingZip;
        }

        protected override void AssignValuesToEntity(NcesDistrictDTO dto, INcesDistrict entity) {
            base.AssignValuesToEntity(dto, entity);
            // This is the reverse mapping: DistricID on the DTO maps to DistrictId on the entity.
            entity.DistrictId = dto.DistricID;
            entity.Name = dto.Name;
            entity.Telephone = dto.Telephone;
            entity.MailingAddressOne = dto.MailingAddressOne;
            entity.MailingCity = dto.MailingCity;
            entity.MailingState = dto.MailingState;
            entity.MailingZip = dto.MailingZipCode;
        }
    }
}
