/*
 * Maps Usage records: a fingerprint and software version plus two key/value pairs, context and
 * detail, stored as plain columns beside the shared Id, Version and timestamps.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class UsageMap : ClassMap<Usage>
    {
        public UsageMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.Fingerprint);
            Map(x => x.SoftwareVersion);
            Map(x => x.ContextKey);
            Map(x => x.ContextValue);
            Map(x => x.DetailKey);
            Map(x => x.DetailValue);
        }
    }
}
