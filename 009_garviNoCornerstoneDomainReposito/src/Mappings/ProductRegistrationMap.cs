/*
 * Maps a product registration as one flat row. It holds the registrant's name, contact and
 * institution details, NCES district, school and state ids, two permission flags, a submitted
 * flag, and details of the system it was registered from.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class ProductRegistrationMap : ClassMap<ProductRegistration>
    {
        public ProductRegistrationMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.Title);
            Map(x => x.FirstName);
            Map(x => x.MiddleName);
            Map(x => x.LastName);
            Map(x => x.SecondLastName);
            Map(x => x.Email);
            Map(x => x.DvdSerialNumber);
            Map(x => x.Phone);
            Map(x => x.Country);
            Map(x => x.Institution);
            Map(x => x.Address1);
            Map(x => x.Address2);
            Map(x => x.City);
            Map(x => x.State);
            Map(x => x.PostalCode);
            // The NCES ids are plain columns, not references to NcesDistrict or NcesSchool, so
            // nothing here checks them against stored records.
            Map(x => x.NCESDistrictId);
            Map(x => x.NCESSchoolId);
            Map(x => x.NCESStateId);
            Map(x => x.AllowStatisticsCollection);
            Map(x => x.AllowSoftwareUpdatesConnection);
            Map(x => x.IsSubmitted);
            // From here to the end, the columns describe the machine: compositing manager, library
            // versions, system id, operating system, CPU, memory, install location, network
            // adapter and video hardware.
            Map(x => x.CompositingManager);
            Map(x => x.LibraryVersions);
            Map(x => x.UniqueSystemId);
            Map(x => x.OperatingSystem);
            Map(x => x.SystemExperienceRating);
            Map(x => x.CPU);
            Map(x => x.SystemMemory);
            Map(x => x.InstallDirectory);
            Map(x => x.InstallDrive);
            Map(x => x.NetworkAdapter1);
            Map(x => x.VideoMemory);
            Map(x => x.VideoDisplay1);
            Map(x => x.VideoDisplay2);
        }
    }
}
