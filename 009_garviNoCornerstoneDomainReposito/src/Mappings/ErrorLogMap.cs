/*
 * Maps an ErrorLog record: error type, message and stack trace, the UniqueSystemId it came with,
 * and an MD5Hash column, alongside the generated id, version and timestamps.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class ErrorLogMap : ClassMap<ErrorLog>
    {
        public ErrorLogMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.ErrorType);
            Map(x => x.ErrorMessage);
            Map(x => x.ExceptionStackTrace);
            Map(x => x.UniqueSystemId);
            Map(x => x.MD5Hash);
        }
    }
}
