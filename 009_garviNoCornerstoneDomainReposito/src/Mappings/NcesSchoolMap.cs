/*
 * Maps a school record with its SchoolId, the DistrictId it belongs to, name, telephone and
 * mailing address.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class NcesSchoolMap : ClassMap<NcesSchool>
    {
        public NcesSchoolMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            // DistrictId is a plain value column, so NHibernate neither loads the district nor
            // checks that it exists.
            Map(x => x.DistrictId);
            Map(x => x.SchoolId);
            Map(x => x.Name);
            Map(x => x.Telephone);
            Map(x => x.MailingAddressOne);
            Map(x => x.MailingCity);
            Map(x => x.MailingState);
            Map(x => x.MailingZip);
        }
    }
}
