/*
 * Maps a message-center entry: hardware description, message type, update version, expiry date and
 * an IsNew flag, plus the shared id, version and timestamp columns.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class MessageCenterMessageMap : ClassMap<MessageCenterMessage>
    {
        public MessageCenterMessageMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.HardwareDescription);
            Map(x => x.MessageType);
            Map(x => x.UpdateVersion);
            Map(x => x.ExpiryDate);
            Map(x => x.IsNew);
        }
    }
}
