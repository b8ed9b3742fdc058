using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    /// <summary>
    /// Only the hashed password is stored; Password and ConfirmPassword are entry fields. Enabled
    /// loads into its field: its setter checks the other fields, which are not loaded yet.
    /// </summary>
    public class MobileSettingsMap : ClassMap<MobileSettings>
    {
        public MobileSettingsMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.AllowWebStudents);
            Map(x => x.FingerprintUsedForSessionCode);
            Map(x => x.UrlUsedForSessionCode);
            Map(x => x.RequireSessionCode);
            Map(x => x.SessionCode);
            Map(x => x.Enabled).Access.CamelCaseField();
            Map(x => x.UseConstructedResponse);
            Map(x => x.ComputerName);
            Map(x => x.HashedPassword);
        }
    }
}
