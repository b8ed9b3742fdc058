/*
 * Maps an NCES school between its domain entity and NcesSchoolDTO in both directions, through two
 * overrides of the EntityTranslator base class. Each override runs the base class's copy before
 * its own eight field assignments.
 */
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish {
    /// <summary>
    /// This class translates between the NcesSchool Model Object and the NcesSchool Data Transport Object
    /// </summary>
    public class NcesSchoolTranslator : EntityTranslator<INcesSchool, INcesSchoolRepository, NcesSchoolDTO>, INcesSchoolTranslator {

        /// <summary>
        /// Constructor
        /// </summary>
        public NcesSchoolTranslator() { }

        /// <summary>
        /// Fills the DTO from the entity. DistrictName, StateDistrictId, StateSchoolId, the
        /// physical address fields and CountyName are not set here.
        /// </summary>
        protected override void AssignValuesFromEntity(INcesSchool entity, NcesSchoolDTO dto) {
            base.AssignValuesFromEntity(entity, dto);
            dto.DistrictId = entity.DistrictId;
            dto.SchoolId = entity.SchoolId;
            // The entity's single Name field becomes the DTO's SchoolName.
            dto.SchoolName = entity.Name;
            dto.Telephone = entity.Telephone;
            dto.MailingAddressOne = entity.MailingAddressOne;
            dto.MailingCity = entity.MailingCity;
            dto.MailingState = entity.MailingState;
            dto.MailingZip = entity.MailingZip;
        }

        /// <summary>
        /// Copies the same eight fields back to the entity, so DTO fields this class skips never
        /// reach it.
        /// </summary>
        protected override void AssignValuesToEntity(NcesSchoolDTO dto, INcesSchool entity) {
            base.AssignValuesToEntity(dto, entity);
            entity.DistrictId = dto.DistrictId;
            entity.SchoolId = dto.SchoolId;
            entity.Name = dto.SchoolName;
            entity.Telephone = dto.Telephone;
            entity.MailingAddressOne = dto.MailingAddressOne;
            entity.MailingCity = dto.MailingCity;
            entity.MailingState = dto.MailingState;
            entity.MailingZip = dto.MailingZip;
        }
    }
}
