/*
 * Maps the true/false response entity as an NHibernate subclass.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionTrueFalseResponseMap : FluentNHibernate.Mapping.SubclassMap<garviNo.Cornerstone.Domain.Entities.TeachingSessionTrueFalseResponse>
    {
        public TeachingSessionTrueFalseResponseMap()
        {
            // Stored rows keep the old value, so renaming it needs a matching update of existing
            // data.
            DiscriminatorValue("TrueFalseResponse");
        }
    }
}
