/*
 * Maps product registration data both ways between the IProductRegistration entity and
 * ProductRegistrationDTO, covering system details, contact details and consent flags. Each
 * override first hands off to the EntityTranslator base for its shared part, then sets this type's
 * own properties one by one. Both directions assign the same 34 properties in the same order, so
 * each value set on one side reaches the other and comes back on the return trip.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	public class ProductRegistrationTranslator : EntityTranslator<IProductRegistration, IProductRegistrationRepository, ProductRegistrationDTO>, IProductRegistrationTranslator
	{
		public ProductRegistrationTranslator() : base()
        {
		}

		/// <summary>
		/// Fills a DTO from a stored entity. Each line is a plain property assignment with no
		/// conversion, trimming or validation.
		/// </summary>
		protected override void AssignValuesFromEntity(IProductRegistration entity, ProductRegistrationDTO dto)
		{
			// Runs before the copies below, so if the base also sets one of the properties
			// assigned here, the value from this method is the one that stays.
			base.AssignValuesFromEntity(entity, dto);
			dto.CPU = entity.CPU;
			dto.InstallDirectory = entity.InstallDirectory;
			dto.InstallDrive = entity.InstallDrive;
			dto.NetworkAdapter1 = entity.NetworkAdapter1;
			dto.OperatingSystem = entity.OperatingSystem;
			dto.SystemExperienceRating = entity.SystemExperienceRating;
			dto.SystemMemory = entity.SystemMemory;
			dto.UniqueSystemId = entity.UniqueSystemId;
			dto.VideoDisplay1 = entity.VideoDisplay1;
			dto.VideoDisplay2 = entity.VideoDisplay2;
			dto.VideoMemory = entity.VideoMemory;
			dto.CompositingManager = entity.CompositingManager;
			dto.LibraryVersions = entity.LibraryVersions;
			dto.FirstName = entity.FirstName;
			dto.LastName = entity.LastName;
			dto.Address1 = entity.Address1;
			dto.Address2 = entity.Address2;
			dto.AllowSoftwareUpdatesConnection = entity.AllowSoftwareUpdatesConnection;
			dto.AllowStatisticsCollection = entity.AllowStatisticsCollection;
			dto.IsSubmitted = entity.IsSubmitted;
			dto.City = entity.City;
			dto.Country = entity.Country;
			dto.DvdSerialNumber = entity.DvdSerialNumber;
			dto.Email = entity.Email;
			dto.Institution = entity.Institution;
			dto.MiddleName = entity.MiddleName;
			dto.NCESDistrictId = entity.NCESDistrictId;
			dto.NCESSchoolId = entity.NCESSchoolId;
			dto.NCESStateId = entity.NCESStateId;
			dto.Phone = entity.Phone;
			dto.PostalCode = entity.PostalCode;
			dto.SecondLastName = entity.SecondLastName;
			dto.State = entity.State;
			// Any new registration property has to be added here and in AssignValuesToEntity, or
			// it is silently dropped in one direction.
			dto.Title = entity.Title;
		}

		/// <summary>
		/// Writes DTO values onto the entity and overwrites every one of these properties,
		/// including IsSubmitted and both consent flags, even when the DTO holds null or a default
		/// value.
		/// </summary>
		protected override void AssignValuesToEntity(ProductRegistrationDTO dto, IProductRegistration entity)
		{
			base.AssignValuesToEntity(dto, entity);
			entity.CPU = dto.CPU;
			entity.InstallDirectory = dto.InstallDirectory;
			entity.InstallDrive = dto.InstallDrive;
			entity.NetworkAdapter1 = dto.NetworkAdapter1;
			entity.OperatingSystem = dto.OperatingSystem;
			entity.SystemExperienceRating = dto.SystemExperienceRating;
			entity.SystemMemory = dto.SystemMemory;
			entity.UniqueSystemId = dto.UniqueSystemId;
			entity.VideoDisplay1 = dto.VideoDisplay1;
			entity.VideoDisplay2 = dto.VideoDisplay2;
			entity.VideoMemory = dto.VideoMemory;
			entity.CompositingManager = dto.CompositingManager;
			entity.LibraryVersions = dto.LibraryVersions;
			entity.FirstName = dto.FirstName;
			entity.LastName = dto.LastName;
			entity.Address1 = dto.Address1;
			entity.Address2 = dto.Address2;
			entity.AllowSoftwareUpdatesConnection = dto.AllowSoftwareUpdatesConnection;
			entity.AllowStatisticsCollection = dto.AllowStatisticsCollection;
			entity.IsSubmitted = dto.IsSubmitted;
			entity.City = dto.City;
			entity.Country = dto.Country;
			entity.DvdSerialNumber = dto.DvdSerialNumber;
			entity.Email = dto.Email;
			entity.Institution = dto.Institution;
			entity.MiddleName = dto.MiddleName;
			entity.NCESDistrictId = dto.NCESDistrictId;
			entity.NCESSchoolId = dto.NCESSchoolId;
			entity.NCESStateId = dto.NCESStateId;
			entity.Phone = dto.Phone;
			entity.PostalCode = dto.PostalCode;
			entity.SecondLastName = dto.SecondLastName;
			entity.State = dto.State;
			entity.Title = dto.Title;
		}
	}
}
