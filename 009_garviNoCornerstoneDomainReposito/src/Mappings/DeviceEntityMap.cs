/*
 * Maps the device base class with the fields every device shares, from vendor and product ids to
 * connection status and firmware state. Ids come from EntityIdGenerator, not from the database.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    /// <summary>
    /// All devices share one table; the subclass maps name their rows through the Discriminator column.
    /// </summary>
    public class DeviceEntityMap : ClassMap<DeviceEntity>
    {
        public DeviceEntityMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.Vid);
            Map(x => x.Pid);
            Map(x => x.UniqueIdentifier);
            Map(x => x.FirmwareVersion);
            Map(x => x.FriendlyName);
            Map(x => x.ConnectionStatus);
            Map(x => x.DeviceType);
            Map(x => x.DeviceSubType);
            Map(x => x.LastConnectionDate);
            Map(x => x.FirmwareUpdateAvailable);
            // Rows of the base type itself store "DeviceEntity" in the Discriminator column. Each
            // SubclassMap sets its own value, which must be unique, or rows load as the wrong
            // type.
            DiscriminateSubClassesOnColumn("Discriminator", "DeviceEntity");
        }
    }
}
