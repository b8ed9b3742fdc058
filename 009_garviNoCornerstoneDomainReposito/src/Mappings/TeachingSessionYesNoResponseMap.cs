/*
 * Maps the yes/no response entity as an NHibernate subclass.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionYesNoResponseMap : FluentNHibernate.Mapping.SubclassMap<garviNo.Cornerstone.Domain.Entities.TeachingSessionYesNoResponse>
    {
        public TeachingSessionYesNoResponseMap()
        {
            // Loads through the base type use this value to materialise matching rows as yes/no
            // responses.
            DiscriminatorValue("YesNoResponse");
        }
    }
}
