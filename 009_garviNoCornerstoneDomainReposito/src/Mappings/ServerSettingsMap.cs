/*
 * Maps server-wide settings: auth session timeout in minutes, system-wide and per-user filespace
 * allocations, and whether clients may update.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class ServerSettingsMap : ClassMap<ServerSettings>
    {
        public ServerSettingsMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.AuthSessionTimeoutMinutes);
            Map(x => x.SystemwideFilespaceAllocation);
            Map(x => x.PerUserFilespaceAllocation);
            Map(x => x.CanClientUpdate);
            // DatabaseVersion is an ordinary value column, separate from Version, the row's
            // optimistic-locking counter.
            Map(x => x.DatabaseVersion);
        }
    }
}
